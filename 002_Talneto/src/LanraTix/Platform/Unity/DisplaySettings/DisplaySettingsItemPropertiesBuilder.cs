/*
 * Builds the inspector's list of display-setting GameObjects from every registration, in
 * registration order, using the asset factory service to instantiate each one. On HoloLens,
 * Oculus, PCVR and PC Igloo builds, each item is followed by spacer objects so a larger item keeps
 * its room in the layout. One spacer always closes the list. Services are fetched from the global
 * service container at call time.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Object = UnityEngine.Object;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;

namespace Talneto.LanraTix.Platform.Unity.DisplaySettings
{
    public static class DisplaySettingsItemPropertiesBuilder
    {
        public static IEnumerable<GameObject> GetGameObjects()
        {
            var inspectorItemfactoryService = 
                ServiceContainer.Instance.GetService<IDisplaySettingsAssetFactoryService>();
            var displayRegistrationSerice =
                ServiceContainer.Instance.GetService<IDisplaySettingsRegistrationService>();
            // Null if no settings service is registered. A null type matches none of the four
            // checks below, so no spacers are added.
            var appType = ServiceContainer.Instance.GetService<ISettingsService>()?.GetApplicationType();
            var registrations = displayRegistrationSerice.GetRegistrations();
            var gameObjects = new List<GameObject>();
            
            var displaySettingsService =
                ServiceContainer.Instance.GetService<Talneto.LanraTix.Geology.Unity.Services.Interfaces.IDisplayService>();
            foreach (var registration in registrations)
            {
                var gameObject =  inspectorItemfactoryService
                    .CreateGameObject(displaySettingsService, registration.GetInspectorItemFactoryType(),
                        registration.FactoryDto);
	            // Registrations the factory cannot build are skipped, together with their spacers.
	            if (gameObject == null)
					continue;

	            // Add gameobject to build list 
	            gameObjects.Add(gameObject);

	            // Add empty spaces for the item size if device is Hololens, Oculus, PCVR or PC Igloo
				if (appType != ApplicationType.HOLOLENS &&
	                appType != ApplicationType.OCULUS && 
	                appType != ApplicationType.PCVR &&
	                appType != ApplicationType.PCIGLOO)
					continue;
				
	            // Adds Size minus one spacers: Size 3 gives two, and Size 1 or less gives none.
	            for (int i = registration.FactoryDto.Size; i > 1; i--)
	                gameObjects.Add(AddEmptySpace());
            }
			
	        // Add some space at the end of the Inspector
	        gameObjects.Add(AddEmptySpace());
	        return gameObjects;
        }

        private static GameObject AddEmptySpace()
        {
            // Each call loads the prefab from Resources and instantiates a new copy.
            return Object.Instantiate(Resources.Load("Prefabs/UIControls/EmptyInspectorSpace")) as GameObject;
        }
    }
}
