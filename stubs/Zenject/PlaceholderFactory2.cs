// Stand-in for Zenject.PlaceholderFactory<TParam1, TValue> (Zenject): creates through its BindFactory binding, one argument.
namespace Zenject
{
    public class PlaceholderFactory<TParam1, TValue> : PlaceholderFactoryBase, IFactory<TParam1, TValue>
    {
        public virtual TValue Create(TParam1 param) => (TValue)CreateInternal(new TypeValuePair(typeof(TParam1), param));
    }
}
