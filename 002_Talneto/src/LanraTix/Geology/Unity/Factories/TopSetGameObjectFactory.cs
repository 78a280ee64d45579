/*
 * Creates a top set object that holds one child marker per top. Create instantiates the set
 * prefab, and DoFillAsync builds the markers: each is coloured with the set's colour, placed
 * through the scaling service and given its own top view model connection. The set is made
 * selectable after that.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Utils;

using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class TopSetGameObjectFactory : GameObjectFactory<TopSetViewModel, TopSetViewModelConnection>
    {
        protected IGameObjectLoadingService m_loadingService;

        protected IDisplayService m_displayService;
        private IItemViewModelFactoryService m_itemViewModelFactoryService;

        public TopSetGameObjectFactory(IGameObjectLoadingService loadingService, IDisplayService displayService, IItemViewModelFactoryService itemViewModelFactoryService)
        {
            m_loadingService = loadingService;
            m_displayService = displayService;
            m_itemViewModelFactoryService = itemViewModelFactoryService;
        }

        protected override GameObject Create(TopSetViewModel viewModel)
        {
            GameObject gameObject = Instantiate(m_grs.Prefabs.TopSetPrefab);
            Stopwatch stopwatch = Stopwatch.StartNew();
           
            DoFillAsync(gameObject, viewModel);
            return gameObject;
        }

        /// <summary>
        /// The method has no await, so it runs to the end synchronously inside Create; all tops
        /// exist and the set is selectable before Create returns.
        /// </summary>
        private async void DoFillAsync(GameObject gameObject, TopSetViewModel viewModel)
        {
            var scale = GetTopScale((float)m_scalingService.GetScalingFactor());

            foreach (ITop top in viewModel.Tops)
            {
                CreateTopObject(gameObject, m_grs, viewModel, top, scale);
            }

            AddSelectable(gameObject, viewModel);
        }

        /// <summary>
        /// Radius equals the scaling factor and height is a twentieth of it, so a factor of 20
        /// gives (20, 1, 20).
        /// </summary>
        public static Vector3 GetTopScale(float scalingFactor)
        {
            float radius = (scalingFactor / 1);
            float height = (scalingFactor / 20);
            return new Vector3(radius, height, radius);
        }

        private GameObject CreateTopObject(
            GameObject gameObject,
            IGeologyResourcesService grs,
            TopSetViewModel viewModel,
            ITop top,
            Vector3 scale)
        {
            if (gameObject == null)
            {
                Debug.LogWarning($"Not creating a top to a null parent!");
                return null;
            }
            GameObject newObject = Instantiate(grs.Prefabs.TopPrefab);
            // This cast requires every top in the set to be a concrete Top.
            newObject.name = ((Top)top).Name;

            Renderer renderer = newObject.GetComponent<Renderer>();
            m_displayService.RegisterAsClippable(renderer);
            m_displayService.SetColor(renderer, viewModel.Color);

            // Parenting comes before the position is set, so the location is relative to the set
            // object.
            newObject.transform.parent = gameObject.transform;

            Vector3 pos = m_scalingService.GetLocation(top.Location);
            newObject.transform.localPosition = pos;
            newObject.transform.localRotation = Quaternion.identity;

            newObject.transform.localScale = scale;
            // The prefab must carry a FixedScale component, which receives the same scale as the
            // transform.
            newObject.GetComponent<FixedScale>().FixScale = scale;

            // The connection is initialized only after its top view model has been assigned.
            var connection = AddComponent<TopViewModelConnection>(newObject);
            connection.ViewModel = m_itemViewModelFactoryService.Create<ITop, TopViewModel>(top);
            connection.Initialize();
            return newObject;
        }
    }
}
