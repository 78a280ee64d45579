// Stand-in for Zenject.ZenjectBinding (Zenject): a scene component that binds the listed components of its scene to
// their interfaces (and/or type) in the scene's container, before the installers run.
using UnityEngine;

namespace Zenject
{
    public class ZenjectBinding : MonoBehaviour
    {
        public enum BindTypes { Self, AllInterfaces, AllInterfacesAndSelf }

        [SerializeField] private Component[] _components = new Component[0];
        [SerializeField] private BindTypes _bindType = BindTypes.Self;

        public Component[] Components { get => _components; set => _components = value; }
        public BindTypes BindType { get => _bindType; set => _bindType = value; }

        internal void Bind(DiContainer container)
        {
            foreach (var c in _components)
            {
                var type = c.GetType();
                var contracts = _bindType == BindTypes.Self ? new[] { type } : _bindType == BindTypes.AllInterfaces ? type.GetInterfaces() : System.Linq.Enumerable.Append(type.GetInterfaces(), type);
                new FromBinderNonGeneric(container.AddBinding(contracts, type)).FromInstance(c).AsSingle();
            }
        }
    }
}
