// Stand-in for Zenject.FactoryFromBinder<TParam1, TContract> (Zenject): the result of BindFactory for a factory with one argument.
namespace Zenject
{
    public class FactoryFromBinder<TParam1, TContract> : FactoryFromBinderBase
    {
        internal FactoryFromBinder(BindInfo info) : base(info, typeof(TContract)) { }

        // Creates through a custom factory, made once by the container.
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromFactory<TSubFactory>() where TSubFactory : IFactory<TParam1, TContract>
        {
            TSubFactory sub = default;
            Info.FactoryMake = a =>
            {
                if (sub == null) sub = Info.Container.Instantiate<TSubFactory>();
                return sub.Create((TParam1)a[0].Value);
            };
            return this;
        }
    }
}
