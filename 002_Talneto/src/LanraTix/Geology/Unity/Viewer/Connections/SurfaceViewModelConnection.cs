/*
 * Applies a SurfaceViewModel's display settings to a surface GameObject through the display
 * service, the property service and a SurfaceGameObjectUpdater. It is a plain object created
 * through a Zenject factory, so the GameObject and view model are passed in on every call rather
 * than held. OnViewModelChanged pushes all settings at once, and ViewModelOnPropertyChanged maps
 * each changed property name to the setter it affects. Mesh regeneration goes through a dirty
 * flag: geometry-changing events set it, and the updater rebuilds only while the view model is
 * active. OnMeshUpdated reapplies the property and normal strength to a rebuilt mesh.
 */
using System.ComponentModel;
using System.Threading;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Updater;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Settings;
using Unity.Mathematics;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Geology.Unity.Viewer.Connections
{
    public class SurfaceViewModelConnection
    {
        protected IDisplayService m_displayService;
        protected DisplaySettings m_settings;
        protected IPropertyService m_propertyService;

        /// <summary>
        /// Zenject placeholder factory that creates instances with their constructor arguments
        /// injected.
        /// </summary>
        public class Factory : PlaceholderFactory<SurfaceViewModelConnection> { }
        
        /// <summary>
        /// Normal-shading pair: x is the base light and y the multiplier, both handed to the
        /// display service by OnMeshUpdated.
        /// </summary>
        private float2 normalStrength;
        private SurfaceGameObjectUpdater m_updater;

        /// <summary>
        /// Starts from the settings' default normal strength and is marked dirty, so the first
        /// UpdateRenderer call generates the mesh.
        /// </summary>
        public SurfaceViewModelConnection(SurfaceGameObjectUpdater surfaceGameObjectUpdater,IDisplayService displayService, DisplaySettings settings, IPropertyService propertyService)
        {
            m_displayService = displayService;
            m_settings = settings;
            m_propertyService = propertyService;
            m_updater = surfaceGameObjectUpdater;
            SetNormalStrength(m_settings.DefaultSurfaceNormalsStrength.x, m_settings.DefaultSurfaceNormalsStrength.y);
            m_isDirty = true;
        }

        public void SetNormalStrength(float baseLight, float multiplier)
        {
            normalStrength = new float2(baseLight, multiplier);
        }

        public void ViewModelOnPropertyChanged(GameObject gameObject, SurfaceViewModel viewModel, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            switch (propertyChangedEventArgs.PropertyName)
            {
                // An ActiveSelf change runs any pending regeneration, whichever way the flag
                // changed.
                case nameof(viewModel.ActiveSelf):
                    UpdateRenderer(gameObject, viewModel);
                    break;
                case nameof(viewModel.SelectedPropertyName):
                    SetPropertyName(gameObject, viewModel);
                    break;
                case nameof(viewModel.MeshWireframe):
                    SetMeshWireframe(gameObject, viewModel);
                    break;
                case nameof(viewModel.PolygonFill):
                    SetPolygonFill(gameObject, viewModel);
                    break;
                case "InvertRange":
                case "DisplayRange":
                    SetPropertyRange(gameObject, viewModel);
                    break;
                case nameof(IPropertyViewModel.Contours):
                    SetContours(gameObject, viewModel);
                    break;
                case nameof(IPropertyViewModel.NrOfContourLines):
                    SetContourLinesCount(gameObject, viewModel);
                    break;
                case nameof(viewModel.Transparent):
                    SetTransparency(gameObject, viewModel);
                    break; 
                case nameof(viewModel.Opacity):
                    SetOpacity(gameObject, viewModel);
                    break;
                case nameof(viewModel.Color):
                    SetColor(gameObject, viewModel);
                    break;
                case nameof(IPropertyViewModel.ColorSet):
                    SetColorSet(gameObject, viewModel);
                    break;
                // UpdateSurface, PointSizeFactor, PointSetSize and UpdateVerticalScalePoints all
                // just mark the mesh dirty and rebuild it if the surface is active.
                case "UpdateSurface":
                    UpdateSurface(gameObject, viewModel);
                    break;
                // OnSurfaceUpdated reapplies the selected property and normal strength to the
                // current mesh.
                case "OnSurfaceUpdated":
                    OnMeshUpdated(gameObject, viewModel);
                    break;
                case "PointSizeFactor":
                    UpdateSurface(gameObject, viewModel);
                    break;
                case nameof(viewModel.PolyLineSize):
                    SetPolyLineSize(gameObject, viewModel);
                    break;
                case "PointSetSize":
                    UpdateSurface(gameObject, viewModel);
                    break;
                case "UpdateVerticalScalePoints":
                    UpdateSurface(gameObject, viewModel);
                    break;
            }
        }

        /// <summary>
        /// True when the mesh needs regenerating. The constructor and UpdateSurface set it, and it
        /// is cleared once Generate has been called.
        /// </summary>
        private bool m_isDirty;

        private void UpdateRenderer(GameObject gameObject, SurfaceViewModel viewModel)
        {
            if (m_isDirty)
            {
                // viewModel.OnSurfaceUpdated is handed to the updater as its callback. Clearing
                // the flag afterwards makes repeated calls do nothing until UpdateSurface marks
                // the mesh dirty again.
                m_updater.Generate(gameObject, viewModel, viewModel.OnSurfaceUpdated);
                m_isDirty = false;
            }
        }
        
        /// <summary>
        /// While inactive, the rebuild is deferred: the flag stays set until the next ActiveSelf
        /// change, or an OnViewModelChanged call with ActiveSelf true.
        /// </summary>
        private void UpdateSurface(GameObject gameObject, SurfaceViewModel viewModel)
        {
            m_isDirty = true;
            if (viewModel.ActiveSelf)
            {
                UpdateRenderer(gameObject, viewModel);
            }
        }

        private void SetContourLinesCount(GameObject gameObject, SurfaceViewModel viewModel)
        {
            m_propertyService.SetNrOfContourLines(gameObject, viewModel.GetSelectedProperty().Contours, viewModel.GetSelectedProperty().NrOfContourLines);
        }

        private void SetPolyLineSize(GameObject gameObject, SurfaceViewModel viewModel)
        {
            m_updater.UpdatePolyLineSize(viewModel);
        }

        public void OnMeshUpdated(GameObject gameObject, SurfaceViewModel viewModel)
        {
            SetPropertyName(gameObject, viewModel);
            // Reapplies the stored base light and multiplier pair to the object after its mesh has
            // been updated.
            m_displayService.SetNormalStrength(gameObject, normalStrength.x, normalStrength.y, true);
        }

        /// <summary>
        /// Pushes every setting for a newly bound view model and ignores null. The mesh is
        /// generated only if the view model is active and marked dirty.
        /// </summary>
        public void OnViewModelChanged(GameObject gameObject,SurfaceViewModel viewModel)
        {
            if (viewModel == null) return;
            SetProperty(gameObject, viewModel, viewModel.SelectedPropertyName != "None");
            SetTransparency(gameObject, viewModel);
            SetOpacity(gameObject, viewModel);
            SetContours(gameObject, viewModel); 
            SetContourLinesCount(gameObject, viewModel);
            SetMeshWireframe(gameObject, viewModel);
            SetPolygonFill(gameObject, viewModel);
            SetPropertyRange(gameObject, viewModel);
            SetColor(gameObject, viewModel);
            SetColorSet(gameObject, viewModel);
            SetPolyLineSize(gameObject, viewModel);
            if (viewModel.ActiveSelf)
            {
                UpdateRenderer(gameObject, viewModel);
            }
        }

        private void SetPropertyName(GameObject gameObject, SurfaceViewModel viewModel)
        {
            bool show = viewModel.SelectedPropertyName != "None";
            SetProperty(gameObject, viewModel, show);
            // The literal "None" marks that no property is selected.
            if (!show)
            {
                // If no property is selected then resolve texture to null
                m_updater.SetTextureAsync();
            }
        }
        
        /// <summary>
        /// Discrete properties replace the colour set with the property's own name and force
        /// contours on, one line per class, so a property with 5 classes gets 5 contour lines.
        /// These values are written back to the selected property before the contour count and
        /// property service calls, and the value range is reapplied last.
        /// </summary>
        private void SetProperty(GameObject gameObject, SurfaceViewModel viewModel, bool show)
        {
            var selectedProperty = viewModel.GetSelectedProperty();
            var colorset = selectedProperty.ColorSet;
            if (selectedProperty != null && selectedProperty.Property.IsDiscrete)
            {
                colorset = selectedProperty.Name;
                selectedProperty.Contours = true;
                selectedProperty.NrOfContourLines = selectedProperty.Property.Classes.Count;
            }

            SetContourLinesCount(gameObject, viewModel);
            var name = viewModel.SelectedPropertyName;
            m_propertyService.SetProperty(gameObject, show, viewModel.SelectedPropertyName, colorset, CancellationToken.None);
            SetPropertyRange(gameObject, viewModel);
        }

        private void SetPropertyRange(GameObject gameObject, SurfaceViewModel viewModel)
        {
            // Uses the range the view model computes, passed through unchanged.
            var propertyRange = viewModel.GetSelectedPropertyRange();
            m_propertyService.SetPropertyRange(gameObject, propertyRange);
        }

        private void SetTransparency(GameObject gameObject, SurfaceViewModel viewModel)
        {
            // Surfaces with trimesh parts are set per child, and foreach over a Transform visits
            // only the immediate children. Opacity is pushed to those children first, then
            // transparency.
            if (viewModel.Item.HasTrimeshParts)
            {
                SetOpacity(gameObject, viewModel);
                foreach (Transform child in gameObject.transform)
                {
                    m_displayService.SetTransparency(child.gameObject, viewModel.Transparent);
                }
            }
            else
            {
                m_displayService.SetTransparency(gameObject, viewModel.Transparent);
            }
        }

        /// <summary>
        /// Same split as SetTransparency: the direct children for trimesh surfaces, otherwise the
        /// object itself.
        /// </summary>
        private void SetOpacity(GameObject gameObject, SurfaceViewModel viewModel)
        {
            if (viewModel.Item.HasTrimeshParts)
            {
                foreach (Transform child in gameObject.transform)
                {
                    m_displayService.SetOpacity(child.gameObject, viewModel.Opacity);
                }
            }
            else
            {
                m_displayService.SetOpacity(gameObject, viewModel.Opacity);
            }
        }

        private void SetContours(GameObject gameObject, SurfaceViewModel viewModel)
        {
            m_propertyService.SetContours(gameObject, viewModel.GetSelectedProperty().Contours);
        }

        /// <summary>
        /// Wireframe follows the same child-or-self split as opacity and transparency.
        /// </summary>
        private void SetMeshWireframe(GameObject gameObject, SurfaceViewModel viewModel)
        {
            if (viewModel.Item.HasTrimeshParts)
            {
                foreach (Transform child in gameObject.transform)
                {
                    m_displayService.SetMeshWireframe(child.gameObject,viewModel.MeshWireframe,false);
                }
            }
            else
            {
                m_displayService.SetMeshWireframe(gameObject, viewModel.MeshWireframe, false);
            }
        }

        private void SetPolygonFill(GameObject gameObject, SurfaceViewModel viewModel)
        {
            // Polygon fill applies only to polyline sets that are not triangulated. For those, it
            // toggles the renderer and reapplies the colour when a renderer exists.
            if (viewModel.Item.Representation != Representation.POLYLINESET || viewModel.Item.Triangulate)
            {
                return;
            }

            var rend = gameObject.GetComponent<Renderer>();
            if (rend != null)
            {
                rend.enabled = viewModel.PolygonFill;
                SetColor(gameObject, viewModel);
            }
        }

        private void SetColor(GameObject gameObject, SurfaceViewModel viewModel)
        {
            // The colour goes both to the updater's polylines and, through the display service, to
            // the object itself.
            m_updater.UpdatePolyLineColor(viewModel.Color);
            m_displayService.SetColor(gameObject, viewModel.Color);
        }

        private void SetColorSet(GameObject gameObject, SurfaceViewModel viewModel)
        {
            m_displayService.SetColorSet(gameObject, viewModel.GetSelectedProperty().ColorSet);
        }
    }
}
