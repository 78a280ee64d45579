// Stand-in for UnityEngine.XR.Hands.XRHand (XR Hands): a hand, never tracked here.
namespace UnityEngine.XR.Hands
{
    public struct XRHand
    {
        public Handedness handedness { get; internal set; }
        public bool isTracked => false;
        public XRHandJoint GetJoint(XRHandJointID id) => new XRHandJoint { id = id, handedness = handedness };
    }
}
