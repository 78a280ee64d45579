// Part of the Zenject stand-in: one binding (its contract types, how its object is made and how long it is kept).
using System;
using System.Collections.Generic;

namespace Zenject
{
    internal sealed class BindInfo
    {
        internal enum Scopes { Transient, Single, Cached }

        internal readonly DiContainer Container;
        internal readonly List<Type> ContractTypes;
        internal Type ConcreteType;
        internal object Identifier;
        internal Scopes Scope = Scopes.Transient;
        internal Func<InjectContext, object> Creator;
        internal Action<InjectContext, object> OnInstantiated;
        internal Func<TypeValuePair[], object> FactoryMake;
        internal bool NonLazy;
        private object m_Instance;
        private bool m_HasInstance, m_Creating;

        internal BindInfo(DiContainer container, IEnumerable<Type> contractTypes, Type concreteType)
        {
            Container = container;
            ContractTypes = new List<Type>(contractTypes);
            ConcreteType = concreteType;
        }

        internal object GetInstance(InjectContext context)
        {
            if (m_HasInstance) return m_Instance;
            if (m_Creating) throw new ZenjectException($"Circular dependency while building '{ConcreteType}'.");
            m_Creating = true;
            try
            {
                object o;
                if (Creator != null) Keep(o = Creator(context));
                else if (Scope == Scopes.Single && Container.m_Singletons.TryGetValue(ConcreteType, out o)) { Keep(o); return o; }
                else
                {
                    // Kept before its members are injected, so method and field injection may refer back to it.
                    Keep(o = Container.Construct(ConcreteType, null));
                    if (Scope == Scopes.Single) Container.m_Singletons[ConcreteType] = o;
                    Container.InjectMembers(o, null);
                }
                OnInstantiated?.Invoke(context, o);
                return o;
            }
            finally { m_Creating = false; }
        }

        private void Keep(object o)
        {
            if (Scope == Scopes.Transient) return;
            m_Instance = o;
            m_HasInstance = true;
        }
    }
}
