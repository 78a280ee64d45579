// Stand-in for UnityEngine.InputSystem.LowLevel.MouseButton (Unity Input System).
namespace UnityEngine.InputSystem.LowLevel
{
    public enum MouseButton { Left, Right, Middle, Forward, Back }
}
