// Stand-in for UnityEngine.XR.Hands.XRHandJoint (XR Hands): a joint of a hand; never tracked here.
namespace UnityEngine.XR.Hands
{
    public struct XRHandJoint
    {
        public XRHandJointID id { get; internal set; }
        public Handedness handedness { get; internal set; }
        public bool TryGetPose(out Pose pose) { pose = Pose.identity; return false; }
    }
}
