// Stand-in for Zenject.ITickable (Zenject): Tick is called by the context every frame.
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
