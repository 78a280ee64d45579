// Stand-in for Zenject.IFactory<TValue> (Zenject): a factory with no argument.
namespace Zenject
{
    public interface IFactory<out TValue>
    {
        TValue Create();
    }
}
