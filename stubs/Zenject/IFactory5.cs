// Stand-in for Zenject.IFactory<TParam1, TParam2, TParam3, TParam4, TValue> (Zenject): a factory with four arguments.
namespace Zenject
{
    public interface IFactory<in TParam1, in TParam2, in TParam3, in TParam4, out TValue>
    {
        TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4);
    }
}
