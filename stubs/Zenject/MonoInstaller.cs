// Stand-in for Zenject.MonoInstaller (Zenject): a scene component whose InstallBindings adds bindings to its context's container.
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject] protected DiContainer Container { get; set; }

        public virtual void InstallBindings() { }
    }
}
