// Stand-in for Zenject.ScriptableObjectInstaller (Zenject): an asset whose InstallBindings adds bindings to its context's container.
using UnityEngine;

namespace Zenject
{
    public class ScriptableObjectInstaller : ScriptableObject
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }
}
