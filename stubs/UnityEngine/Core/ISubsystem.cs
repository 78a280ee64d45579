// Stand-in for UnityEngine.ISubsystem (Unity engine): a subsystem (XR input, hands, meshing) that can run.
namespace UnityEngine
{
    public interface ISubsystem
    {
        bool running { get; }
        void Start();
        void Stop();
        void Destroy();
    }
}
