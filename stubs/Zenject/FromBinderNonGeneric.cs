// Stand-in for Zenject.FromBinderNonGeneric (Zenject): where a binding's object comes from (new, an instance, a method).
using System;

namespace Zenject
{
    public class FromBinderNonGeneric : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal FromBinderNonGeneric(BindInfo info) : base(info) { }

        // The instance is injected when the container resolves its roots, or when first resolved.
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromInstance(object instance)
        {
            Info.Container.QueueForInject(instance);
            Info.Creator = _ => { Info.Container.LazyInject(instance); return instance; };
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromMethod<TConcrete>(Func<InjectContext, TConcrete> method)
        {
            Info.Creator = ctx => method(ctx);
            return this;
        }
    }
}
