// Stand-in for Zenject.IFactory<TParam1, TValue> (Zenject): a factory with one argument.
namespace Zenject
{
    public interface IFactory<in TParam1, out TValue>
    {
        TValue Create(TParam1 param);
    }
}
