// Stand-in for Zenject.FactoryFromBinder<TParam1, TParam2, TParam3, TParam4, TContract> (Zenject): the result of BindFactory for a factory with four arguments.
namespace Zenject
{
    public class FactoryFromBinder<TParam1, TParam2, TParam3, TParam4, TContract> : FactoryFromBinderBase
    {
        internal FactoryFromBinder(BindInfo info) : base(info, typeof(TContract)) { }

        // Creates through a custom factory, made once by the container.
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromFactory<TSubFactory>() where TSubFactory : IFactory<TParam1, TParam2, TParam3, TParam4, TContract>
        {
            TSubFactory sub = default;
            Info.FactoryMake = a =>
            {
                if (sub == null) sub = Info.Container.Instantiate<TSubFactory>();
                return sub.Create((TParam1)a[0].Value, (TParam2)a[1].Value, (TParam3)a[2].Value, (TParam4)a[3].Value);
            };
            return this;
        }
    }
}
