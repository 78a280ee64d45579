// Stand-in for Zenject.PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> (Zenject): creates through its BindFactory binding, four arguments.
namespace Zenject
{
    public class PlaceholderFactory<TParam1, TParam2, TParam3, TParam4, TValue> : PlaceholderFactoryBase, IFactory<TParam1, TParam2, TParam3, TParam4, TValue>
    {
        public virtual TValue Create(TParam1 param1, TParam2 param2, TParam3 param3, TParam4 param4) => (TValue)CreateInternal(
            new TypeValuePair(typeof(TParam1), param1), new TypeValuePair(typeof(TParam2), param2),
            new TypeValuePair(typeof(TParam3), param3), new TypeValuePair(typeof(TParam4), param4));
    }
}
