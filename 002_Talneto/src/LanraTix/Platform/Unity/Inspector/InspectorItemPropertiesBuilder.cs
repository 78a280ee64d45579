using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Inspector
{
    /// <summary>
    /// Builds the inspector rows of a view model, in the order they were registered. A row whose
    /// factory gives nothing is skipped.
    /// </summary>
    public static class InspectorItemPropertiesBuilder
    {
        public static List<GameObject> GetInspectorGameObjects(IItemViewModel itemViewModel)
        {
            var factoryService = ServiceContainer.Instance.GetService<IInspectorAssetFactoryService>();
            var inspectorService = ServiceContainer.Instance.GetService<IInspectorService>();
            var gameObjects = new List<GameObject>();

            foreach (var registration in inspectorService.GetInspectorRegistrations(itemViewModel))
            {
                var gameObject = factoryService.CreateGameObject(itemViewModel, registration.GetInspectorItemFactoryType(), registration.FactoryDto);
                if (gameObject != null)
                {
                    gameObjects.Add(gameObject);
                }
            }

            return gameObjects;
        }
    }
}
