/*
 * Keeps three seismic cross-section slices (inline, crossline and depth) under a child Volume
 * object in step with a SeismicViewModel. When a view model is bound, UpdateGameObjectDisplay
 * resolves the slices once and wires each one to its SeismicSliceViewModelConnection with its axis
 * index. It then pushes position, visibility, opacity, filtering, colour lookup and value range to
 * the slices, and later property-change events reapply only the setting that changed. Slice
 * positions come from the view model's I, J and K indices and the voxel size of the bound volume.
 * The m_slices array built on that first pass is shared by the material setters and by the opacity
 * transition.
 */
using System.ComponentModel;
using System.Threading;
using Talneto.LanraTix.Geology.Unity.Pointer.Seismic;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using DG.Tweening;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Connections
{
    public class SeismicViewModelConnection : ViewModelConnection<SeismicViewModel>
    {
        /// <summary>
        /// Shader property ID for _Smoothing, resolved once per instance and reused by SetSmoothing
        /// for every slice material.
        /// </summary>
        private int m_customSmooth = Shader.PropertyToID("_Smoothing");

        /// <summary>
        /// Volume geometry and data range. EnsureSlices overwrites it from ViewModel.Item.Volume on
        /// its first run, and the slice positioning and range code read it.
        /// </summary>
        public VoxelVolume volume;
        /// <summary>
        /// The three slices may be assigned in the inspector. Any left null are looked up by name
        /// under the child Volume object.
        /// </summary>
        public QuadCrossSection crossLineSlice;
        public QuadCrossSection depthSlice;
        public QuadCrossSection inLineSlice;
        
        /// <summary>
        /// Holds the slices in the fixed order inline, crossline, depth, and the array index is the
        /// axis handed to each slice connection. It stays null until EnsureSlices runs, so the
        /// loops over it need a prior UpdateGameObjectDisplay with a view model bound.
        /// </summary>
        private QuadCrossSection[] m_slices;
        private float m_seismicSmooth;
        private SeismicSliceHelper[] m_sliceHelpers;

        protected override void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The sender is cast directly, so this handler expects events only from a
            // SeismicViewModel.
            var viewModel = (SeismicViewModel)sender;
            switch (propertyChangedEventArgs.PropertyName)
            {
                case "I":
                    SetInline(viewModel);
                    break;
                case "J":
                    SetCrossLine(viewModel);
                    break;
                case "K":
                    SetTrace(viewModel);
                    break;
                // Opacity and Transparent both reapply the pair, because a non-transparent view
                // forces opacity to 1 whatever Opacity holds.
                case "Opacity":
                case "Transparent":
                    SetTransparent(viewModel.Transparent, viewModel.Opacity);
                    break;
                case "Smooth" :
                    SetSmooth(viewModel.Smooth);
                    break;
                case "ShowI":
                    SetShowSlice(inLineSlice, viewModel.ShowI);
                    break;
                case "ShowJ":
                    SetShowSlice(crossLineSlice, viewModel.ShowJ);
                    break;
                case "ShowK":
                    SetShowSlice(depthSlice, viewModel.ShowK);
                    break;
                case "ColorSet":
                    SetColorSet(inLineSlice, viewModel.GetSelectedProperty().ColorSet);
                    SetColorSet(crossLineSlice, viewModel.GetSelectedProperty().ColorSet);
                    SetColorSet(depthSlice, viewModel.GetSelectedProperty().ColorSet);
                    break;
                case "InvertRange":
                case "DisplayRange":
                    SetPropertyRange(viewModel);
                    break;
                // UpdateSeismic only refreshes the value range. Slice positions, visibility and
                // colours are left as they are.
                case "UpdateSeismic":
                    SetPropertyRange(viewModel);
                    break;
            }

            // The base handler runs only after the slices have been updated.
            base.ViewModelOnPropertyChanged(sender, propertyChangedEventArgs);
        }

        protected override void Awake()
        {
            base.Awake();
            // Sets the base class flag m_alwaysTransition once at Awake, before any view model is
            // bound.
            m_alwaysTransition = true;
        }

        protected override void OnViewModelChanged()
        {
            base.OnViewModelChanged();
            // The slices must exist and reflect the new view model before the helpers are
            // gathered.
            UpdateGameObjectDisplay();
            // includeInactive is true because SetShowSlice may just have deactivated hidden
            // slices, and their helpers would otherwise be missed.
            m_sliceHelpers = GetComponentsInChildren<SeismicSliceHelper>(true);
        }

        /// <summary>
        /// Pushes every view model setting to the slices in one pass. It does nothing while no view
        /// model is bound.
        /// </summary>
        public void UpdateGameObjectDisplay()
        {
            if (ViewModel == null)
            {
                return;
            }

            // EnsureSlices must run first, because the transparency, smoothing and range setters
            // loop over m_slices, which it creates.
            EnsureSlices();
            SetInline(ViewModel);
            SetCrossLine(ViewModel);
            SetTrace(ViewModel);
            SetTransparent(ViewModel.Transparent, ViewModel.Opacity);
            SetSmooth(ViewModel.Smooth);
            SetShowSlice(inLineSlice, ViewModel.ShowI);
            SetShowSlice(crossLineSlice, ViewModel.ShowJ);
            SetShowSlice(depthSlice, ViewModel.ShowK);
            var property = ViewModel.GetSelectedProperty();
            SetColorSet(inLineSlice, property.ColorSet);
            SetColorSet(crossLineSlice, property.ColorSet);
            SetColorSet(depthSlice, property.ColorSet);
            var propertyRange = ViewModel.GetSelectedPropertyRange();
            SetPropertyRange(ViewModel);
        }

        private void SetPropertyRange(SeismicViewModel viewModel)
        {
            var propertyRange = GetSelectedPropertyRange(viewModel);
            foreach (var slice in m_slices)
            {
                m_propertyService.SetPropertyRange(slice.gameObject, propertyRange);
            }
        }

        /// <summary>
        /// Worked example: a property with Min -1000, Max 1000 and display range (-500, 500) gives
        /// a difference of 2000 and a normalized range of (0.25, 0.75). If Max equals Min, the
        /// float division gives infinity or NaN instead of throwing. AbsoluteRange comes from the
        /// volume's data range, not from the property.
        /// </summary>
        private PropertyRange GetSelectedPropertyRange(SeismicViewModel viewModel)
        {
            var selectedProperty = viewModel.GetSelectedProperty();
            bool isLogarithmic = selectedProperty.Property.PropertyTemplate.ScaleType == PropertyScaleType.Logarithmic;

            // Compute normalized range  - due to lookup texture

            float difference = selectedProperty.Property.Max - selectedProperty.Property.Min;
            float normalizedMin = (selectedProperty.DisplayRange.x - selectedProperty.Property.Min) / difference;
            float normalizedMax = (selectedProperty.DisplayRange.y - selectedProperty.Property.Min) / difference;

            PropertyRange propertyRange = new PropertyRange
            {
                NormalizedRange = new Vector2(normalizedMin, normalizedMax),
                AbsoluteRange = new Vector2(volume.dataRange.minimum, volume.dataRange.maximum),
                IsInverted = selectedProperty.InvertRange,
                IsLogarithmic = isLogarithmic
            };
            return propertyRange;
        }

        private void SetInline(SeismicViewModel viewModel)
        {
            // Returns without moving anything when the inline slice cannot be resolved.
            if (!EnsureInLineSlice())
            {
                return;
            }

            // While the slice's helper reports IsHoldingSeismic, the view model's index is not
            // applied and the slice keeps its current position.
            var helper = inLineSlice.GetComponent<SeismicSliceHelper>();
            if (helper != null)
            {
                if (helper.IsHoldingSeismic)
                {
                    return;
                }
            }
            
            // The slice is centred on the other two axes at half the volume size and placed along
            // x by its index. Example: size.x 100 and samples.x 11 give a voxel size of 10, so I
            // 35 with start.x 30 gives local x = (35 - 30) * 10 = 50.
            float3 size = volume.size / 2;
            float3 voxelSize = volume.size / (volume.samples - 1);
            // Axis 0 is passed to ClampInBounds for the inline index, matching the slice's index 0
            // in m_slices.
            int inLinePosition = viewModel.ClampInBounds(0, viewModel.I);
            inLineSlice.transform.localPosition = (Vector3)new float3((inLinePosition - volume.start.x) * voxelSize.x, size.y, size.z);
        }

        private void SetCrossLine(SeismicViewModel viewModel)
        {
            if (!EnsureCrossLineSlice())
            {
                return;
            }

            var helper = crossLineSlice.GetComponent<SeismicSliceHelper>();
            if (helper != null)
            {
                if (helper.IsHoldingSeismic)
                {
                    return;
                }
            }
            
            float3 size = volume.size / 2;
            float3 voxelSize = volume.size / (volume.samples - 1);
            // Same scheme as SetInline on axis 1: J minus start.y, times voxel size y, gives local
            // y, with x and z at the volume centre.
            int crossLinePosition = viewModel.ClampInBounds(1, viewModel.J);
            crossLineSlice.transform.localPosition = (Vector3)new float3(size.x, (crossLinePosition - volume.start.y) * voxelSize.y, size.z);
        }

        private void SetTrace(SeismicViewModel viewModel)
        {
            if (!EnsureDepthSlice())
            {
                return;
            }

            var helper = depthSlice.GetComponent<SeismicSliceHelper>();
            if (helper != null)
            {
                if (helper.IsHoldingSeismic)
                {
                    return;
                }
            }
            
            float3 size = volume.size / 2;
            float3 voxelSize = volume.size / (volume.samples - 1);
            // Axis 2: K minus start.z, times voxel size z, gives local z, with x and y at the
            // volume centre.
            int tracePosition = viewModel.ClampInBounds(2, viewModel.K);
            depthSlice.transform.localPosition = (Vector3)new float3(size.x, size.y, (tracePosition - volume.start.z) * voxelSize.z);
        }
        
        /// <summary>
        /// Switches each slice material to the configured cross-section shader and tweens _Opacity
        /// to target over the given time with DOTween. Cancelling the token kills each slice's
        /// tween, leaving the opacity wherever that tween had reached.
        /// </summary>
        public override void VisualizeTransition(float target, float time, CancellationToken token = new CancellationToken())
        {
            Shader shader = ServiceContainer.Instance.GetService<ShaderConfig>().CrossSectionShader;
            int opacityID = Shader.PropertyToID("_Opacity");
            foreach (var slice in m_slices)
            {
                var material = slice.GetComponent<Renderer>().material;
                material.shader = shader;
                var tween = material.DOFloat(target, opacityID,time);
                // One registration per slice. With the default token nothing can be cancelled, so
                // the tweens run to completion.
                token.Register(() =>
                {
                    tween.Kill();
                });
            }
        }
        
        /// <summary>
        /// Writes the _Smoothing shader value on each slice material. This is separate from
        /// SetSmooth, which changes texture filtering instead.
        /// </summary>
        public void SetSmoothing(float value)
        {
            foreach (var slice in m_slices)
            {
                slice.GetComponent<Renderer>().material.SetFloat(m_customSmooth, value);
            }
        }
        
        private void SetTransparent(bool transparent, float opacity)
        {
            int opacityID = Shader.PropertyToID("_Opacity");
            // Opaque mode ignores the stored opacity: Transparent false with Opacity 0.4 still
            // writes 1.0.
            if (!transparent)
            {
                opacity = 1.0f;
            }
            
            foreach (var slice in m_slices)
            {
                slice.GetComponent<Renderer>().material.SetFloat(opacityID, opacity);
            }
        }
        
        /// <summary>
        /// Smoothing here means texture filtering: Trilinear blends neighbouring samples, while
        /// Point shows each voxel as a hard block. The mode is set on the texture object itself, so
        /// every material that shares the texture sees the change. Slices without a MeshRenderer,
        /// first material or main texture are skipped.
        /// </summary>
        private void SetSmooth(bool smooth)
        {
            foreach (var slice in m_slices)
            {
                var meshRenderer = slice.GetComponent<MeshRenderer>();
                if (meshRenderer != null)
                {
                    if (meshRenderer.materials[0] != null)
                    {
                        if (meshRenderer.materials[0].mainTexture != null)
                        {
                            meshRenderer.materials[0].mainTexture.filterMode = smooth ? FilterMode.Trilinear : FilterMode.Point;
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Shows or hides a slice by activating or deactivating its GameObject. A null slice is
        /// ignored.
        /// </summary>
        private void SetShowSlice(QuadCrossSection crossSection, bool show)
        {
            if (crossSection == null)
            {
                return;
            }

            crossSection.gameObject.SetActive(show);
        }

        private void SetColorSet(QuadCrossSection crossSection, string colorSet)
        {
            if (crossSection == null)
            {
                return;
            }
            
            // The colour set name selects a texture through the resources service. When no texture
            // is found, the slice keeps its current _LookupTex.
            var texture = ServiceContainer.Instance.GetService<IResourcesService>().GetTexture(colorSet);
            if (texture != null)
            {
                var meshRenderer = crossSection.GetComponent<MeshRenderer>();
                if (meshRenderer!=null)
                {
                    meshRenderer.materials[0].SetTexture("_LookupTex", texture);
                }
            }
        }

        /// <summary>
        /// Public entry point that hands the bound view model to the seismic slice service. Nothing
        /// in this class calls it.
        /// </summary>
        public void ConnectControllerToSeismicSliceService()
        {
            ServiceContainer.Instance.GetService<ISeismicSliceService>().Connect(ViewModel);
        }
        
        private void EnsureSlices()
        {
            // Runs once per instance. After the first call, the slices, the volume and the slice
            // connections stay as they are even if the view model changes.
            if (m_slices != null)
            {
                return;
            }

            EnsureVolume();
            EnsureDepthSlice();
            EnsureInLineSlice();
            EnsureCrossLineSlice();
            
            // This order fixes each slice's index (0 inline, 1 crossline, 2 depth), the same axis
            // numbers the positioning methods pass to ClampInBounds.
            m_slices = new[] { inLineSlice, crossLineSlice, depthSlice };

            for (var i = 0; i < m_slices.Length; i++)
            {
                var slice = m_slices[i];
                // Each slice must carry a SeismicSliceViewModelConnection, which is given this
                // connection and its index before Initialize is called.
                var connection = slice.GetComponent<SeismicSliceViewModelConnection>();
                connection.SetSeismicViewModelConnection(this,i);
                connection.Initialize();
            }
        }

        private void EnsureVolume()
        {
            volume = ViewModel.Item.Volume;
        }

        /// <summary>
        /// Looks up Volume/Trace under this object only when no depth slice is set. Transform.Find
        /// returns null for a missing child, so a missing path throws on the chained .gameObject
        /// access. False comes back only when the object exists but has no QuadCrossSection.
        /// </summary>
        private bool EnsureDepthSlice()
        {
            if (depthSlice == null)
            {
                var depthSliceGameObject = gameObject.transform.Find("Volume")
                    .gameObject.gameObject.transform.Find("Trace")
                    .gameObject;
                depthSlice = depthSliceGameObject.GetComponent<QuadCrossSection>();
            }

            return depthSlice != null;
        }

        /// <summary>
        /// Same lookup as EnsureDepthSlice, for Volume/Inline.
        /// </summary>
        private bool EnsureInLineSlice()
        {
            if (inLineSlice == null)
            {
                var inLineSliceGameObject = gameObject.transform.Find("Volume")
                    .gameObject.gameObject.transform.Find("Inline")
                    .gameObject;
                inLineSlice = inLineSliceGameObject.GetComponent<QuadCrossSection>();
            }

            return inLineSlice != null;
        }

        /// <summary>
        /// Same lookup as EnsureDepthSlice, for Volume/Crossline.
        /// </summary>
        private bool EnsureCrossLineSlice()
        {
            if (crossLineSlice == null)
            {
                var crossLineSliceGameObject = gameObject.transform.Find("Volume")
                    .gameObject.gameObject.transform.Find("Crossline")
                    .gameObject;
                crossLineSlice = crossLineSliceGameObject.GetComponent<QuadCrossSection>();
            }

            return crossLineSlice != null;
        }
    }
}
