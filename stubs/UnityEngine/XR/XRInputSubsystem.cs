// Stand-in for UnityEngine.XR.XRInputSubsystem (Unity XR): the input subsystem; none is ever created here.
using System;
using System.Collections.Generic;

namespace UnityEngine.XR
{
    public class XRInputSubsystem : ISubsystem
    {
        public event Action<XRInputSubsystem> boundaryChanged;
        public bool running { get; private set; }
        public void Start() => running = true;
        public void Stop() => running = false;
        public void Destroy() => running = false;
    }
}
