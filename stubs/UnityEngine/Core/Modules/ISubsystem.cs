// Stand-in for UnityEngine.ISubsystem (Unity engine): the interface of engine subsystems.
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
