// Stand-in for UnityEngine.XR.Hands.Handedness (XR Hands).
namespace UnityEngine.XR.Hands
{
    public enum Handedness { Invalid, Left, Right }
}
