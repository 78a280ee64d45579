// Stand-in for UnityEngine.XR.Bone (Unity XR): a bone of tracked hand data; never tracked here.
namespace UnityEngine.XR
{
    public struct Bone
    {
        public bool TryGetPosition(out Vector3 position) { position = default; return false; }
        public bool TryGetRotation(out Quaternion rotation) { rotation = Quaternion.identity; return false; }
    }
}
