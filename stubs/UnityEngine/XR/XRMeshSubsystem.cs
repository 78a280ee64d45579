// Stand-in for UnityEngine.XR.XRMeshSubsystem (Unity XR): the meshing subsystem; none is ever created here.
namespace UnityEngine.XR
{
    public class XRMeshSubsystem : ISubsystem
    {
        public bool running { get; private set; }
        public void Start() => running = true;
        public void Stop() => running = false;
        public void Destroy() => running = false;
    }
}
