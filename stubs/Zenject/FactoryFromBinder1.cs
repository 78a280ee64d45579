// Stand-in for Zenject.FactoryFromBinder<TContract> (Zenject): the result of BindFactory for a factory with no argument.
namespace Zenject
{
    public class FactoryFromBinder<TContract> : FactoryFromBinderBase
    {
        internal FactoryFromBinder(BindInfo info) : base(info, typeof(TContract)) { }
    }
}
