// Stand-in for Zenject.ScopeConcreteIdArgConditionCopyNonLazyBinder (Zenject): the scope, arguments, callbacks
// and eagerness of a binding.
using System;

namespace Zenject
{
    public class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        internal readonly BindInfo Info;

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(BindInfo info) { Info = info; }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsSingle() => Scope(BindInfo.Scopes.Single);
        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsCached() => Scope(BindInfo.Scopes.Cached);
        public ScopeConcreteIdArgConditionCopyNonLazyBinder AsTransient() => Scope(BindInfo.Scopes.Transient);

        private ScopeConcreteIdArgConditionCopyNonLazyBinder Scope(BindInfo.Scopes scope)
        {
            // A factory stays one object per binding; what it creates is always new.
            if (Info.FactoryMake == null) Info.Scope = scope;
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder OnInstantiated<T>(Action<InjectContext, T> callback)
        {
            Info.OnInstantiated += (ctx, o) => callback(ctx, (T)o);
            return this;
        }

        public ScopeConcreteIdArgConditionCopyNonLazyBinder NonLazy() { Info.NonLazy = true; return this; }
    }
}
