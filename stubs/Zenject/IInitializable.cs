// Stand-in for Zenject.IInitializable (Zenject): Initialize is called by the context once its container is built.
namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }
}
