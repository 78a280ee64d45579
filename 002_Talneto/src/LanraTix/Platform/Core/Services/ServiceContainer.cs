using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Zenject;

namespace Talneto.LanraTix.Platform.Core.Services
{
    /// <summary>
    /// The shared service lookup. Resolves from the Zenject containers added to it, the latest added first;
    /// a missing service gives default.
    /// </summary>
    public class ServiceContainer : IServiceContainer
    {
        public static ServiceContainer Instance { get; } = new ServiceContainer();

        private readonly List<DiContainer> m_containers = new List<DiContainer>();

        public void AddContainer(DiContainer container)
        {
            if (container != null && !m_containers.Contains(container))
            {
                m_containers.Add(container);
            }
        }

        public void RemoveContainer(DiContainer container)
        {
            m_containers.Remove(container);
        }

        public bool HasService<T>()
        {
            return GetService(typeof(T)) != null;
        }

        public T GetService<T>()
        {
            return GetService(typeof(T)) is T service ? service : default;
        }

        public object GetService(Type type)
        {
            for (var i = m_containers.Count - 1; i >= 0; i--)
            {
                var service = m_containers[i].TryResolve(type);
                if (service != null)
                {
                    return service;
                }
            }

            return null;
        }

        /// <summary>
        /// Every service bound to T in any added container, each once.
        /// </summary>
        public List<T> GetServicesOfType<T>()
        {
            return m_containers.SelectMany(c => c.ResolveAll<T>()).Distinct().ToList();
        }

        /// <summary>
        /// Calls Reset on every IService.
        /// </summary>
        public void ResetServices()
        {
            foreach (var service in GetServicesOfType<IService>())
            {
                service.Reset();
            }
        }

        /// <summary>
        /// Calls ResetToDefaults on every IDefaultable.
        /// </summary>
        public void ResetToDefaults()
        {
            foreach (var service in GetServicesOfType<IDefaultable>())
            {
                service.ResetToDefaults();
            }
        }
    }
}
