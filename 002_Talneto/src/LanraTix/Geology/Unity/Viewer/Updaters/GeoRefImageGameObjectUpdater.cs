using System;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using DG.Tweening;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Unity.Extensions;
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Enums;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Tools;
using Talneto.LanraTix.Geology.Unity.Views;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Unity.Utils;
using TriLibCore.Utils;
using TMPro;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Updaters
{
    /// <summary>
    /// Places a geo-referenced image as a textured quad in the scene.
    /// </summary>
    public class GeoRefImageGameObjectUpdater
    {
        public class Factory : PlaceholderFactory<GeoRefImageGameObjectUpdater>
        {
        }

        private Mesh m_activeMesh;
        private IGeoRefImage m_geoRefImage;
        private GameObject m_geoRefImageGO;
        private GeoRefImageViewModel m_viewModel;
        private bool m_loadingTexture;

        protected IMappingService m_mappingService;
        protected IScalingService m_scalingService;
        protected IPropertyService m_propertyService;
        protected ITrimeshFactory m_trimeshFactory;
        protected IUnityThreadHelperService m_unityThreadHelperService;

        public GeoRefImageGameObjectUpdater(
              IProjectService projectService
            , IMappingService mappingService
            , IScalingService scalingService
            , IPropertyService propertyService
            , ITrimeshFactory trimeshFactory
            , IGameObjectLoadingService loadingService
            , IUnityThreadHelperService unityThreadHelperService
            )
        {
            m_mappingService = mappingService;
            m_scalingService = scalingService;
            m_propertyService = propertyService;
            m_trimeshFactory = trimeshFactory;
            m_unityThreadHelperService = unityThreadHelperService;
        }

        public void OnDisabled()
        {

        }

        public void OnEnabled()
        {

        }

        public void Update(GameObject gameObject, GeoRefImageViewModel geoRefImageViewModel)
        {
            try
            {
                // The try only covers queuing the work. Exceptions inside the async fill are not
                // caught here.
                m_unityThreadHelperService.EnqueueLightAction(async () =>
                    {
                    await DoFillAsync(gameObject, geoRefImageViewModel);                                      

                    });
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
            }
        }        

        private void DestroyActiveMesh()
        {
            if (m_activeMesh == null)
            {
                return;
            }

            m_activeMesh.name = m_activeMesh.name.Insert(0, "Destroyed_");
            // Destroyed immediately and allowing assets, so an adopted imported mesh is removed as
            // well, not only generated ones.
            GameObject.DestroyImmediate(m_activeMesh, true);
            m_activeMesh = null;
        }

        private async Task DoFillAsync(GameObject gameObject, GeoRefImageViewModel viewModel)
        {
            MeshFilter meshFilter = gameObject.GetComponent<MeshFilter>();
            if (meshFilter.sharedMesh != null && m_activeMesh == null)
            {
                m_activeMesh = meshFilter.sharedMesh;
            }

            // The transform is reset before PositionAndScale so earlier placements do not add up.
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localScale = Vector3.one;
            gameObject.transform.localRotation = Quaternion.identity;
            GeoRefImage geoRefImage = viewModel.Item;

            var meshTask = CreateGeoRefImageMesh(viewModel);
            Mesh newMesh = await meshTask;

            DestroyActiveMesh();
            m_activeMesh = newMesh;
            meshFilter.sharedMesh = newMesh;

            m_scalingService.PositionAndScale(gameObject);

            MeshCollider meshCollider = gameObject.GetComponent<MeshCollider>();
            meshCollider.sharedMesh = newMesh;
            meshCollider.enabled = true;

            SetTexture(gameObject, geoRefImage, viewModel);            
        }

        private async Task<Mesh> CreateGeoRefImageMesh(GeoRefImageViewModel viewModel)
        {   
            Trimesh mesh = viewModel.Item.Trimesh;
            Mesh m = await m_trimeshFactory.CreateTrimesh(mesh, true);
            // Four UVs map the image corners onto the quad. This matches only a trimesh of exactly
            // four vertices in this order; any other vertex count makes the assignment fail.
            List<Vector2> uvs = new List<Vector2>
            {
                new Vector2(0, 1),
                new Vector2(1, 1),
                new Vector2(1, 0),
                new Vector2(0, 0)
            };
            m.uv = uvs.ToArray();
            m.uv2 = uvs.ToArray();
            m.name = viewModel.Name + "_GeRefImageMesh";
            return m;
        }

        private void SetTexture(GameObject go, GeoRefImage geoRefImage, GeoRefImageViewModel viewModel)
        {            
            m_geoRefImageGO = go;
            m_viewModel = viewModel;
            m_geoRefImage = geoRefImage;
            // These fields were just set from the arguments, so only null arguments or a load in
            // progress make this return.
            if (m_geoRefImageGO == null || m_viewModel == null || m_geoRefImage == null || m_loadingTexture)
            {
                return;
            }

            m_loadingTexture = true;            
            if (m_geoRefImage.Texture != null)
            {
                Renderer renderer = m_geoRefImageGO.GetComponent<Renderer>();                
                m_viewModel.Texture = m_geoRefImage.Texture;
                m_propertyService.SetTexture(renderer, m_geoRefImage.Texture);
                // Property colouring is switched off so the image texture shows unaltered.
                m_propertyService.SetPropertyState(m_geoRefImageGO, false);
            }

            m_loadingTexture = false;
        }
    }
}
