// Stand-in for UnityEngine.Animations.Axis (Unity engine).
namespace UnityEngine.Animations
{
    [System.Flags]
    public enum Axis { None = 0, X = 1, Y = 2, Z = 4 }
}
