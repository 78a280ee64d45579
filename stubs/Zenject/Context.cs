// Stand-in for Zenject.Context (Zenject): a component owning a container, filled by its installers, and the kernel
// that initializes the container's IInitializables at Start, ticks its ITickables every frame and disposes its
// IDisposables when destroyed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public abstract class Context : MonoBehaviour
    {
        [SerializeField] private List<MonoInstaller> _monoInstallers = new List<MonoInstaller>();
        [SerializeField] private List<ScriptableObjectInstaller> _scriptableObjectInstallers = new List<ScriptableObjectInstaller>();

        private List<IInitializable> m_Initializables = new List<IInitializable>();
        private List<ITickable> m_Tickables = new List<ITickable>();
        private List<IDisposable> m_Disposables = new List<IDisposable>();
        private bool m_Initialized;

        public abstract DiContainer Container { get; }

        public IEnumerable<MonoInstaller> Installers
        {
            get => _monoInstallers;
            set { _monoInstallers.Clear(); _monoInstallers.AddRange(value); }
        }

        public IEnumerable<ScriptableObjectInstaller> ScriptableObjectInstallers
        {
            get => _scriptableObjectInstallers;
            set { _scriptableObjectInstallers.Clear(); _scriptableObjectInstallers.AddRange(value); }
        }

        // Binds the scene's ZenjectBindings, runs the installers, injects the queued objects, makes the NonLazy bindings and collects the kernel's lists.
        protected void InstallAndResolve(IEnumerable<GameObject> injectRoots)
        {
            foreach (var root in injectRoots)
                foreach (var behaviour in root.GetComponentsInChildren<MonoBehaviour>(true))
                    if (behaviour is not Context) Container.QueueForInject(behaviour);
            foreach (var root in injectRoots)
                foreach (var binding in root.GetComponentsInChildren<ZenjectBinding>(true)) binding.Bind(Container);
            foreach (var installer in _monoInstallers)
            {
                // A null entry in either installer list is skipped silently in this stub, unlike
                // Zenject, which asserts that each installer is not null.
                if (installer == null) continue;
                Container.Inject(installer);
                installer.InstallBindings();
            }
            foreach (var installer in _scriptableObjectInstallers)
            {
                if (installer == null) continue;
                Container.Inject(installer);
                installer.InstallBindings();
            }
            Container.ResolveRoots();
            m_Initializables = Container.ResolveAllLocal<IInitializable>();
            m_Tickables = Container.ResolveAllLocal<ITickable>();
            m_Disposables = Container.ResolveAllLocal<IDisposable>();
        }

        protected virtual void Start()
        {
            if (m_Initialized) return;
            m_Initialized = true;
            foreach (var i in m_Initializables) i.Initialize();
        }

        protected virtual void Update()
        {
            foreach (var t in m_Tickables.ToArray()) t.Tick();
        }

        protected virtual void OnDestroy()
        {
            foreach (var d in m_Disposables) d.Dispose();
            m_Disposables.Clear();
            m_Tickables.Clear();
        }
    }
}
