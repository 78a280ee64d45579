// Stand-in for Zenject.FactoryFromBinderBase (Zenject): how a factory binding makes its objects.
using UnityEngine;

namespace Zenject
{
    public class FactoryFromBinderBase : ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        private readonly System.Type m_ContractType;

        internal FactoryFromBinderBase(BindInfo info, System.Type contractType) : base(info) { m_ContractType = contractType; }

        // Each Create copies the prefab, injects it, and returns its component of the contract type (or the GameObject).
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromComponentInNewPrefab(Object prefab)
        {
            Info.FactoryMake = args =>
            {
                var isObject = m_ContractType == typeof(GameObject);
                var copy = Info.Container.InstantiatePrefab(prefab, isObject ? null : m_ContractType, args, out var component);
                return isObject ? copy : component;
            };
            return this;
        }
    }
}
