// Stand-in for UnityEngine.XR.Hands.XRHandSubsystem (XR Hands): the hand subsystem; none is ever created here.
using System;

namespace UnityEngine.XR.Hands
{
    public class XRHandSubsystem : ISubsystem
    {
        public XRHand leftHand => new XRHand { handedness = Handedness.Left };
        public XRHand rightHand => new XRHand { handedness = Handedness.Right };
        public bool running { get; private set; }
        public void Start() => running = true;
        public void Stop() => running = false;
        public void Destroy() => running = false;
    }
}
