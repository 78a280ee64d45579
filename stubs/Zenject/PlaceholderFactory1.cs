// Stand-in for Zenject.PlaceholderFactory<TValue> (Zenject): creates through its BindFactory binding, no argument.
namespace Zenject
{
    public class PlaceholderFactory<TValue> : PlaceholderFactoryBase, IFactory<TValue>
    {
        public virtual TValue Create() => (TValue)CreateInternal();
    }
}
