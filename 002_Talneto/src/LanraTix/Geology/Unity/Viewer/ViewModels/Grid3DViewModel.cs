using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;

using NaughtyAttributes;

using Newtonsoft.Json;

using System;

using UnityEngine;

using Assets.Talneto.LanraTixPlatform.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
    [Serializable]
    public class Grid3DViewModel : PropertyItemViewModel<Grid3D>, IMeshWireFrameItemViewModel, Talneto.LanraTixPlatform.Systems.ContextMenus.IContextMenuTarget
    {
        [SerializeField, ReadOnly] private bool m_meshWireframe;
        /// <summary>
        /// Slice indices stay at -1 until Reconcile centres them on the grid.
        /// </summary>
        [SerializeField, ReadOnly] private int m_i = -1;
        [SerializeField, ReadOnly] private int m_j = -1;
        [SerializeField, ReadOnly] private int m_k = -1;
        /// <summary>
        /// Fence values start at -1 until Reconcile sets them to 4; GetMaxValue caps them at 10.
        /// </summary>
        [SerializeField, ReadOnly] private int m_iFence = -1;
        [SerializeField, ReadOnly] private int m_jFence = -1;
        [SerializeField, ReadOnly] private float m_propertyTimeStep;
        [SerializeField, ReadOnly] private bool m_showFull;
        [SerializeField, ReadOnly] private bool m_showI;
        [SerializeField, ReadOnly] private bool m_showJ;
        [SerializeField, ReadOnly] private bool m_showK;
        [SerializeField, ReadOnly] private bool m_showIFence;
        [SerializeField, ReadOnly] private bool m_showJFence;
        [SerializeField, ReadOnly] private bool m_showFaults;

        [SerializeField, ReadOnly] private int m_verticalUpscaling;
        [SerializeField, ReadOnly] private bool m_useVerticalUpscaling;
        /// <summary>
        /// Not serialized itself; GridFilterString carries it as JSON.
        /// </summary>
        private GridFilter m_gridFilter = new GridFilter();

        /// <summary>
        /// In-memory copies of the slice/fence flags taken when full view is switched on, so
        /// switching it off can bring them back; they are not serialized.
        /// </summary>
        private bool m_showIStored;
        private bool m_showJStored;
        private bool m_showKStored;
        private bool m_showIFenceStored;
        private bool m_showJFenceStored;


        /// <summary>
        /// Visibility defaults come from the Grid3D entry of the settings; ResetToDefaults uses its
        /// MeshEnabled flag for the wireframe.
        /// </summary>
        protected override Visibility DefaultVisibility => m_visibility.Grid3D;

        public Grid3DViewModel(Grid3D grid3d, IScalingService scalingService, IDisplayService displayService,
                                IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity,
                                IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync)
            : base(grid3d, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
        {
        }

        protected override void Reconcile()
        {
            base.Reconcile();

            // The property list gets an empty entry at index 0, ahead of the grid's real
            // properties.
            Properties.Insert(0, PropertyViewModel.Empty);

            // Integer division centres each slice: NI = 7 gives I = 3, and NI = 1 gives 0.
            I = Item.NI / 2;
            J = Item.NJ / 2;
            K = Item.NK / 2;
            IFence = 4;
            JFence = 4;
        }

        public override void ResetToDefaults()
        {
            base.ResetToDefaults();

            MeshWireframe = DefaultVisibility.MeshEnabled;
            // If ShowFull is already true this is a no-op, so the flags are cleared explicitly
            // below. Clearing a flag never touches ShowFull.
            ShowFull = true;

            ShowI = false;
            ShowJ = false;
            ShowK = false;
            ShowIFence = false;
            ShowJFence = false;
            ShowFaults = false;
            UseVerticalUpscaling = false;
            VerticalUpscaling = 1;

            SetSelectedProperty("None");
        }

        public bool MeshWireframe
        {
            get => m_meshWireframe;
            set
            {
                if (value == m_meshWireframe)
                {
                    return;
                }

                m_meshWireframe = value;
                OnPropertyChanged(nameof(MeshWireframe));
            }
        }
        public int I
        {
            get => m_i;
            set
            {
                if (value == m_i)
                {
                    return;
                }

                m_i = value;
                OnPropertyChanged(nameof(I));
            }
        }
        public int J
        {
            get => m_j;
            set
            {
                if (value == m_j)
                {
                    return;
                }

                m_j = value;
                OnPropertyChanged(nameof(J));
            }
        }
        public int K
        {
            get => m_k;
            set
            {
                if (value == m_k)
                {
                    return;
                }

                m_k = value;
                OnPropertyChanged(nameof(K));
            }
        }
        public int IFence
        {
            get => m_iFence;
            set
            {
                if (value == m_iFence)
                {
                    return;
                }

                m_iFence = value;
                OnPropertyChanged(nameof(IFence));
            }
        }
        public int JFence
        {
            get => m_jFence;
            set
            {
                if (value == m_jFence)
                {
                    return;
                }

                m_jFence = value;
                OnPropertyChanged(nameof(JFence));
            }
        }
        public bool ShowFull
        {
            get => m_showFull;
            set
            {
                if (value == m_showFull)
                {
                    return;
                }

                // The field is assigned before SetSlicesAndFences runs. When restored flags
                // re-enter their setters and set ShowFull = false, that call then sees no change
                // and returns, which stops the recursion.
                m_showFull = value;
                SetSlicesAndFences(value);

                OnPropertyChanged(nameof(ShowFull));
            }
        }

        public bool ShowI
        {
            get => m_showI;
            set
            {
                if (value == m_showI)
                {
                    return;
                }

                if (value)
                {
                    ShowFull = false;
                }

                // Assigned after ShowFull = false, so any restore of this same flag during that
                // call is followed by the new value.
                m_showI = value;
                OnPropertyChanged(nameof(ShowI));
            }
        }
        public bool ShowJ
        {
            get => m_showJ;
            set
            {
                if (value == m_showJ)
                {
                    return;
                }

                if (value)
                {
                    ShowFull = false;
                }

                m_showJ = value;
                OnPropertyChanged(nameof(ShowJ));
            }
        }
        public bool ShowK
        {
            get => m_showK;
            set
            {
                if (value == m_showK)
                {
                    return;
                }

                if (value)
                {
                    ShowFull = false;
                }

                m_showK = value;
                OnPropertyChanged(nameof(ShowK));
            }
        }
        public bool ShowIFence
        {
            get => m_showIFence;
            set
            {
                if (value == m_showIFence)
                {
                    return;
                }

                if (value)
                {
                    ShowFull = false;
                }

                m_showIFence = value;
                OnPropertyChanged(nameof(ShowIFence));
            }
        }
        public bool ShowJFence
        {
            get => m_showJFence;
            set
            {
                if (value == m_showJFence)
                {
                    return;
                }

                if (value)
                {
                    ShowFull = false;
                }

                m_showJFence = value;
                OnPropertyChanged(nameof(ShowJFence));
            }
        }
        public bool ShowFaults
        {
            get => m_showFaults;
            set
            {
                if (value == m_showFaults)
                {
                    return;
                }

                m_showFaults = value;

                OnPropertyChanged(nameof(ShowFaults));
            }
        }

        public bool UseVerticalUpscaling
        {
            get => m_useVerticalUpscaling;
            set
            {
                if (value == m_useVerticalUpscaling)
                {
                    return;
                }

                m_useVerticalUpscaling = value;

                OnPropertyChanged(nameof(UseVerticalUpscaling));
            }
        }

        public int VerticalUpscaling
        {
            get => m_verticalUpscaling;
            set
            {
                if (value == m_verticalUpscaling)
                {
                    return;
                }

                m_verticalUpscaling = value;

                OnPropertyChanged(nameof(VerticalUpscaling));
            }
        }

        public GridFilter GridFilter
        {
            get => m_gridFilter;
            set
            {
                // Only a filter that differs by Equals is stored, followed by a notification and a
                // refresh of Information and InformationItems.
                if (m_gridFilter.Equals(value))
                {
                    return;
                }

                m_gridFilter = value;
                OnPropertyChanged(nameof(GridFilter));
                SetInformation();
            }
        }

        public string GridFilterString
        {
            get => JsonConvert.SerializeObject(m_gridFilter);
            // A null or empty string resets to a default GridFilter instead of being deserialized.
            set => GridFilter = string.IsNullOrEmpty(value) ? new GridFilter() : JsonConvert.DeserializeObject<GridFilter>(value);
        }

        private void SetInformation()
        {
            Information = GetInformation();
            InformationItems = GetInformationItems();
        }

        public float PropertyTimeStep
        {
            get => m_propertyTimeStep;
            set
            {
                if (value == m_propertyTimeStep)
                {
                    return;
                }

                m_propertyTimeStep = value;
                OnPropertyChanged(nameof(PropertyTimeStep));
            }
        }

        /// <summary>
        /// Raises a notification under the method's own name without changing any state, so
        /// observers get a mesh-rebuilt signal.
        /// </summary>
        public void OnMeshUpdated()
        {
            OnPropertyChanged(nameof(OnMeshUpdated));
        }

        /// <summary>
        /// The parameter is the new ShowFull value. True saves the five flags and then clears them;
        /// false writes the saved values back through the public setters, so each restored change
        /// raises its own notification.
        /// </summary>
        private void SetSlicesAndFences(bool disable)
        {
            if (!disable)
            {
                ShowI = m_showIStored;
                ShowJ = m_showJStored;
                ShowK = m_showKStored;
                ShowIFence = m_showIFenceStored;
                ShowJFence = m_showJFenceStored;
                return;
            }

            // The flags are saved before being cleared; reversing these steps would save only
            // false values.
            m_showIStored = ShowI;
            m_showJStored = ShowJ;
            m_showKStored = ShowK;
            m_showIFenceStored = ShowIFence;
            m_showJFenceStored = ShowJFence;

            ShowI = ShowJ = ShowK = ShowIFence = ShowJFence = false;
        }

        public GameObject GetSliceGameObject(GameObject gameObject, GridMeshType meshType)
        {
            // The component is looked up on the object itself first, then on its parents. If
            // neither has it, an error is logged and null is returned.
            if (!gameObject.TryGetComponent(out Grid3DGameComponent grid3dGameComponent))
            {
                grid3dGameComponent = gameObject.GetComponentInParent<Grid3DGameComponent>();
            }

            if (grid3dGameComponent == null)
            {
                DebugTools.LogError(gameObject.name + " -> grid3d needs a gameComponent to get references!");
                return null;
            }

            // An unlisted mesh type yields null here, while the three helpers below throw
            // NotImplementedException for it.
            return meshType switch
            {
                GridMeshType.FULL => grid3dGameComponent.FullVolume,
                GridMeshType.ISLICE => grid3dGameComponent.ISlice,
                GridMeshType.JSLICE => grid3dGameComponent.JSlice,
                GridMeshType.KSLICE => grid3dGameComponent.KSlice,
                GridMeshType.IFENCE => grid3dGameComponent.IFence,
                GridMeshType.JFENCE => grid3dGameComponent.JFence,
                GridMeshType.FAULTS => grid3dGameComponent.Faults,
                _ => null
            };
        }

        public string GetMeshTypeName(GridMeshType meshType)
        {
            // The full volume and faults have no label and return null.
            return meshType switch
            {
                GridMeshType.FULL => null,
                GridMeshType.ISLICE => "I",
                GridMeshType.JSLICE => "J",
                GridMeshType.KSLICE => "K",
                GridMeshType.IFENCE => "IFence",
                GridMeshType.JFENCE => "JFence",
                GridMeshType.FAULTS => null,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// The full volume and faults have no index of their own and report 0.
        /// </summary>
        public int GetCurrentValue(GridMeshType meshType)
        {
            return meshType switch
            {
                GridMeshType.FULL => 0,
                GridMeshType.ISLICE => I,
                GridMeshType.JSLICE => J,
                GridMeshType.KSLICE => K,
                GridMeshType.IFENCE => IFence,
                GridMeshType.JFENCE => JFence,
                GridMeshType.FAULTS => 0,
                _ => throw new NotImplementedException(),
            };
        }

        public int GetMaxValue(GridMeshType meshType)
        {
            return meshType switch
            {
                GridMeshType.FULL => 0,
                GridMeshType.ISLICE => Item.NI - 1,
                GridMeshType.JSLICE => Item.NJ - 1,
                GridMeshType.KSLICE => Item.NK - 1,
                GridMeshType.IFENCE => 10,
                GridMeshType.JFENCE => 10,
                GridMeshType.FAULTS => 0,
                _ => throw new NotImplementedException(),
            };
        }

        /// <summary>
        /// The returned delegate captures meshType and casts each item to Grid3D before asking it
        /// for that mesh's property values. Any other item type fails with InvalidCastException.
        /// </summary>
        public static PropertyRead GridPropertyHandler(GridMeshType meshType)
        {
            return (propItem, property, token) =>
            {
                return ((Grid3D)propItem).GetPropertyValues(property, meshType, token);
            };
        }
    }
}
