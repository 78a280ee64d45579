/*
 * Builds a seismic volume's scene object: a root named after the view model holds a Volume child
 * with either a local, path-based voxel source or a remote one. Under it are three quad
 * cross-sections, Trace, Inline and Crossline, each with its own slice view model and a slider
 * bounded by the volume. Create also replaces unset I, J and K indices with the middle index.
 * AttachViewModel then ties the connection to the slice service, and InitTransform places and
 * scales the root through the scaling service.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Pointer.Seismic;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    public class SeismicGameObjectFactory : GameObjectFactory<SeismicViewModel, SeismicViewModelConnection>
    {
        /// <summary>
        /// Zenject fills both fields through Construct, and Create reads them, so injection must
        /// happen before any object is created.
        /// </summary>
        protected IItemViewModelFactoryService m_factoryService;
        protected ShaderConfig m_shaders;

        [Inject]
        public void Construct(IItemViewModelFactoryService factoryService,ShaderConfig shaders)
        {
            m_factoryService = factoryService;
            m_shaders = shaders;
        }

        /// <summary>
        /// The base attach runs first so that a connection exists before it is tied to the seismic
        /// slice service and its display is refreshed.
        /// </summary>
        protected override SeismicViewModelConnection AttachViewModel(SeismicViewModel viewModel, GameObject gameObject)
        {
            var connection =  base.AttachViewModel(viewModel, gameObject);
            connection.ConnectControllerToSeismicSliceService();
            connection.UpdateGameObjectDisplay();
            return connection;
        }

        protected override GameObject Create(SeismicViewModel viewModel)
        {
            Seismic seismic = viewModel.Item;
            VoxelVolume volume = seismic.Volume;
            GameObject parent = new GameObject(viewModel.Name);
            GameObject volumeObject = new GameObject("Volume");
            CrossSectionVolumeBase crossSectionVolume;

            // A local volume reads from the seismic's path, while a remote one is given the
            // seismic item; both get the same voxel volume.
            if (seismic.IsLocal)
            {
                var local= AddComponent<LocalCrossSectionVolume>(volumeObject);
                local.volume = volume;
                local.path = seismic.Path;
                crossSectionVolume = local;
            }
            else
            {
                var remote= AddComponent<RemoteCrossSectionVolume>(volumeObject);
                remote.volume = volume;
                remote.Seismic = seismic;
              
                crossSectionVolume = remote;
            }

            float3 lowResolution = new float3(2, 2, 2);
            var q = volume.locationAndRotation.rotation;
            var rotation = new UnityEngine.Quaternion((float) q.x, (float) q.y, (float) q.z, (float) q.w);

            crossSectionVolume.cacheExpiration = TimeSpan.FromMinutes(1);
            volumeObject.transform.parent = parent.transform;
            volumeObject.transform.localPosition = float3.zero;
            volumeObject.transform.localRotation = rotation;
            
            volumeObject.transform.localScale = new float3(1);

            // The texture is set on the material held by ShaderConfig itself, so every slice
            // sharing this material, across all seismic objects, uses the same lookup texture.
            Material material = m_shaders.CrossSectionMaterial;
            Texture2D texture = m_resourcesService.GetTexture("(JS) S_Geoprobe_improved");
            material.SetTexture("_LookupTex", texture);

            // quaternion.Euler in Unity.Mathematics takes radians. Trace stays unrotated, Inline
            // turns a quarter turn about Y, and Crossline turns by half pi about both X and Y. The
            // names passed below must match the cases in AddCrossSection.
            float halfPi = Mathf.PI / 2f;

            AddCrossSection("Trace", quaternion.identity,
                volumeObject, volume.size, crossSectionVolume, material, lowResolution,
                viewModel);

            AddCrossSection("Inline", quaternion.Euler(0, halfPi, 0),
                volumeObject, volume.size, crossSectionVolume, material, lowResolution,
                viewModel);

            AddCrossSection("Crossline", quaternion.Euler(halfPi, halfPi, 0),
                volumeObject, volume.size, crossSectionVolume, material, lowResolution,
                viewModel);

            // An index of zero or less counts as unset and becomes the middle slice. For example,
            // NX = 101 gives 0.5 * 101 = 50.5, truncated to 50. An index of 0 is replaced as well.
            if (viewModel.I <= 0)
            {
                viewModel.I = (int)(0.5 * viewModel.NX);
            }
            if (viewModel.J <= 0)
            {
                viewModel.J = (int)(0.5 * viewModel.NY);
            }
            if (viewModel.K <= 0)
            {
                viewModel.K = (int)(0.5 * viewModel.NZ);
            }

            AddSelectable(parent, viewModel);
            AddAndInitializeComponent<SeismicMoveOnSelect>(parent);

            return parent;
        }

        private void AddCrossSection(string name, quaternion r, GameObject volumeObject, float3 volumeSize, CrossSectionVolumeBase crossSectionVolume, Material material, float3 lowResolution, SeismicViewModel viewModel)
        {
            GameObject sliceObject = new GameObject(name);
            sliceObject.transform.parent = volumeObject.transform;
            sliceObject.transform.localPosition = volumeSize / 2;
            sliceObject.transform.localRotation = r;
            sliceObject.transform.localScale = new float3(1);

            QuadCrossSection crossSection = AddComponent<QuadCrossSection>(sliceObject);
            crossSection.volume = crossSectionVolume;
            crossSection.material = material;
            crossSection.lowResolution = lowResolution;

            // The slice view model is made from the same seismic item through the factory service;
            // the cast throws if the service returns another type.
            var seismicSliceViewModelConnection = AddComponent<SeismicSliceViewModelConnection>(sliceObject);
            seismicSliceViewModelConnection.ViewModel =
                (SeismicSliceViewModel)m_factoryService
                    .Create(typeof(SeismicSliceViewModel), viewModel.Item);

            crossSection.Initialize();

            ManipulationMediator manipulationMediator= AddAndInitializeComponent<ManipulationMediator>(sliceObject);
            GrabSliderTransformer sliderMover = AddAndInitializeComponent<GrabSliderTransformer>(sliceObject);

            // The mediator starts disabled and limited to moving, with the slider as its only
            // transformer. The helper receives both the mediator and the slice connection.
            manipulationMediator.enabled = false;
            manipulationMediator.SetManipulationTypes(TransformFlags.Move);
            manipulationMediator.AddTransformers(new List<CustomTransformer> { sliderMover });

            SeismicSliceHelper helper= AddAndInitializeComponent<SeismicSliceHelper>(sliceObject);
            helper.Initialize(manipulationMediator, seismicSliceViewModelConnection);
            AddAndInitializeComponent<SeismicMoveOnWellPlanning>(sliceObject);

            // Each name fixes the slice type and a sliding range from 0 to the volume size on one
            // local axis: Inline on X, Crossline on Y, Trace on Z. For a size of (100, 80, 50),
            // Trace slides between 0 and 50.
            switch (name)
            {
                case "Inline":
                    if (helper)
                    {
                        helper.Slice = SeismicSliceHelper.SliceType.Inline_I;
                    }
                    sliderMover.LocalSlidingAxis = Axis.X;
                    sliderMover.MinMax = new Vector2(0, volumeSize.x);
                    break;
                case "Crossline":
                    if (helper)
                    {
                        helper.Slice = SeismicSliceHelper.SliceType.Crossline_J;
                    }
                    sliderMover.LocalSlidingAxis = Axis.Y;
                    sliderMover.MinMax = new Vector2(0, volumeSize.y);
                    break;
                case "Trace":
                    if (helper)
                    {
                        helper.Slice = SeismicSliceHelper.SliceType.Trace_K;
                    }
                    sliderMover.LocalSlidingAxis = Axis.Z;
                    sliderMover.MinMax = new Vector2(0, volumeSize.z);
                    break;
                // An unknown name throws, but only after every component above has already been
                // added to sliceObject.
                default:

                    throw new InvalidOperationException("Seismic slice name not found");
            }
        }

        /// <summary>
        /// The base transform setup is not called here. The root goes to the scaled location and is
        /// turned 90 degrees about X. It takes the scaled unit dimension with y and z swapped, so a
        /// dimension of (2, 3, 4) gives a scale of (2, 4, 3).
        /// </summary>
        protected override void InitTransform(GameObject gameObject, SeismicViewModel viewModel)
        {
            var volume = viewModel.Item.Volume;
            var location = GetLocation(viewModel);
            var scale = ((float3)m_scalingService.GetDimension(1, 1, 1)).xzy;
            gameObject.transform.localPosition = location;
            gameObject.transform.localRotation = Quaternion.Euler(90, 0, 0);
            gameObject.transform.localScale = scale;
        }

        private float3 GetLocation(SeismicViewModel viewModel)
        {
            Seismic seismic = viewModel.Item;
            var volume = seismic.Volume;
            // With UseOldMVP1Dataset, the x and y of the stored location are swapped before the
            // scaling service maps it; for example, (10, 20, 30) becomes (20, 10, 30).
            var loc = seismic.UseOldMVP1Dataset
                ? volume.locationAndRotation.location.yxz
                : volume.locationAndRotation.location;
            return m_scalingService.GetLocation(new float3(loc));
        }
    }
}
