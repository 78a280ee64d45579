// Stand-in for UnityEngine.XR.Bone (Unity XR): a bone of tracked hand data; never tracked here.
namespace UnityEngine.XR
{
    public struct Bone
    {
    }
}
