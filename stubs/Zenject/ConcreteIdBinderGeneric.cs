// Stand-in for Zenject.ConcreteIdBinderGeneric (Zenject): the result of Bind<TContract>(), choosing the concrete type and id.
using System;

namespace Zenject
{
    public class ConcreteIdBinderGeneric<TContract> : FromBinderNonGeneric
    {
        internal ConcreteIdBinderGeneric(BindInfo info) : base(info) { }

        public ConcreteIdBinderGeneric<TContract> WithId(object identifier) { Info.Identifier = identifier; return this; }

        public FromBinderNonGeneric To<TConcrete>() where TConcrete : TContract => To(typeof(TConcrete));

        public FromBinderNonGeneric To(Type concreteType) { Info.ConcreteType = concreteType; return this; }

        public FromBinderNonGeneric ToSelf() => this;
    }
}
