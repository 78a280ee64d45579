using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.UIControl;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Factories
{
    /// <summary>
    /// Maps each kind of inspector row to the app's factory class for it. A row is built by a new
    /// factory made through the container (so its services are injected), whose Create takes the
    /// view model and the row's settings.
    /// </summary>
    public abstract class InspectorAssetFactoryServiceBase : IInspectorAssetFactoryService
    {
        private readonly DiContainer m_container;
        private readonly Dictionary<Type, Type> m_factoryTypes = new Dictionary<Type, Type>();

        protected InspectorAssetFactoryServiceBase(DiContainer container, BZProjectFactory factory)
        {
            m_container = container;
        }

        public void Register(Type key, Type value) => m_factoryTypes.Add(key, value);

        public GameObject CreateGameObject(IItemViewModel itemViewModel, Type factoryInterface, UiItemFactoryDto factoryDto)
        {
            if (!m_factoryTypes.TryGetValue(factoryInterface, out var factoryType))
            {
                Debug.LogError($"Inspector {factoryInterface} not registered, skipping.");
                return null;
            }

            var createFunction = factoryType.GetMethod("Create");
            if (createFunction == null)
            {
                Debug.LogError($"Inspector for {factoryInterface} is missing the required create method.");
                return null;
            }

            var instance = m_container.Instantiate(factoryType);
            return (GameObject)createFunction.Invoke(instance, new object[] { itemViewModel, factoryDto });
        }
    }
}
