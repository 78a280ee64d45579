/*
 * Marks a GameObject hierarchy as something the user can select, hover, focus and attach things
 * to. Selection and hover state are not stored here; they are read back from the injected
 * selection service, which calls the Trigger methods so that they re-raise local events. Init runs
 * from Start unless a caller has already run it with an explicit view model. It picks up a view
 * model, adds mesh, outline, probe and context-menu components according to the view model's type,
 * resolves the ID used for focus matching, and subscribes to focus changes. Attach parent and
 * child links, plus a lazily created AttachedObjects child, let other objects follow this one.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Utils;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTixPlatform.Systems.Probe;
using Talneto.LanraTixPlatform.Systems.Probe.InfoProviders;
using Talneto.LanraTixPlatform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Meshes;
using Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Systems.Probe;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Selection
{
    [SelectionBase]
    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// Both values come from the shared service, so they can only be read after Construct has
        /// injected it.
        /// </summary>
        public bool IsSelected => m_selectionService.CurrentSelection == this;
        public bool IsHovered => m_selectionService.CurrentSelectableHover.TargetSelectable == this;

        /// <summary>
        /// This event is static, so one subscription hears every Selectable that finishes Init. It
        /// is raised after the components are added and before focus is first applied.
        /// </summary>
        public static event Action<Selectable> OnSelectableInitialized;

        [NaughtyAttributes.ReadOnly]
        public List<Selectable> AttachChildren = new List<Selectable>();

        public event Action OnSelected;
        public event Action OnDeselected;
        public event Action OnHoverEnter;
        public event Action OnHoverExit;
        public event Action OnClickedAgain;

        public event Action<bool> OnLockChanged;
        public event Action<bool> OnFocusChanged;

        public event Action OnEnabled;
        public event Action OnDestroyed;
        public event Action OnDisabled;
        public event Action<Selectable> OnAttachParentChanged;
        public event Action<List<Selectable>> OnAttachChildrenChanged;

        [SerializeField, NaughtyAttributes.ReadOnly] private bool m_isLocked = false;
        [SerializeField, NaughtyAttributes.ReadOnly] private bool m_isFocused = false;
        [SerializeField, NaughtyAttributes.ReadOnly] private Selectable m_attachParent = null;
        /// <summary>
        /// IsLocked, IsFocused and AttachParent raise their events only when the value actually
        /// changes.
        /// </summary>
        public bool IsLocked
        {
            get => m_isLocked;
            private set
            {
                if (m_isLocked == value)
                {
                    return;
                }

                m_isLocked = value;
                OnLockChanged?.Invoke(value);
            }
        }
        public bool IsFocused
        {
            get => m_isFocused;
            private set
            {
                if (m_isFocused == value)
                {
                    return;
                }

                m_isFocused = value;
                OnFocusChanged?.Invoke(value);
            }
        }

        public Selectable AttachParent
        {
            get => m_attachParent;
            set
            {
                if (m_attachParent == value)
                {
                    return;
                }

                m_attachParent = value;
                OnAttachParentChanged?.Invoke(value);
            }
        }
        /// <summary>
        /// Both methods return the live list itself and raise OnAttachChildrenChanged only when
        /// membership changed. Adding a child that is already present, or removing one that is
        /// absent, does nothing.
        /// </summary>
        public List<Selectable> AddAttachChild(Selectable child)
        {
            if (AttachChildren.Contains(child))
            {
                return AttachChildren;
            }

            AttachChildren.Add(child);
            OnAttachChildrenChanged?.Invoke(AttachChildren);

            return AttachChildren;
        }
        public List<Selectable> RemoveAttachChild(Selectable child)
        {
            if (!AttachChildren.Contains(child))
            {
                return AttachChildren;
            }

            AttachChildren.Remove(child);
            OnAttachChildrenChanged?.Invoke(AttachChildren);

            return AttachChildren;
        }

        /// <summary>
        /// The selection service calls these after it has stored its new state, so handlers already
        /// see the updated IsSelected and IsHovered.
        /// </summary>
        public void TriggerSelected()
        {
            OnSelected?.Invoke();
        }
        public void TriggerDeselected()
        {
            OnDeselected?.Invoke();
        }
        public void TriggerHoverEnter()
        {
            OnHoverEnter?.Invoke();
        }
        public void TriggerHoverExit()
        {
            OnHoverExit?.Invoke();
        }
        public void TriggerClickedAgain()
        {
            OnClickedAgain?.Invoke();
        }


        public OutlineHandler OutlineHandler { get; private set; }

        public ProbeHoverTarget ProbeTarget { get; private set; }

        public ProbeCoordinateProvider CoordinateProvider { get; private set; }
        public ProbePropertyProviderBase PropertyProvider { get; private set; }

        public ContextMenuRequester ContextRequester { get; private set; }

        public MeshCombineHandler MeshCombineHandler { get; private set; }

        public AttachedObjectsParent AttachedObjectsParent { get; private set; }

        /// <summary>
        /// Setting this makes GetSelectable redirect hits on this object to the referred
        /// Selectable.
        /// </summary>
        public Selectable ReferredSelectable { get; set; }
        public Selectable SelectableReferredFrom { get; private set; }

        public IGameObjectViewModel ConnectedViewModel { get; set; }

        public bool IsViewModel => ConnectedViewModel != null;

        public bool TryGetViewModel(out IGameObjectViewModel viewModel)
        {
            viewModel = ConnectedViewModel;
            return viewModel != null;
        }

        //this is a method for getting the selectable no matter what level it's on
        public static Selectable GetSelectable(GameObject target)
        {
            if (target == null)
            {
                return null;
            }

            // The search includes inactive objects. The redirect is followed one level only: if A
            // refers to B and B refers to C, a hit on A returns B. It also sets
            // B.SelectableReferredFrom to A.
            Selectable selectable = target.GetComponentInParent<Selectable>(true);
            if (selectable != null)
            {
                if (selectable.ReferredSelectable != null)
                {
                    selectable.ReferredSelectable.SelectableReferredFrom = selectable;
                    return selectable.ReferredSelectable;
                }
                return selectable;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Construct injects these, and Init and OnDestroy use them, so injection has to happen
        /// before Start.
        /// </summary>
        private ISelectHoverService m_selectionService;
        private IFocusSelectableService m_focusService;
        private IGameObjectFactoryService m_gameObjectFactoryService;

        /// <summary>
        /// Until Init sets this, OnEnable returns early. Unity calls the first OnEnable before
        /// Start, and Init applies focus and raises OnEnabled itself.
        /// </summary>
        private bool m_isInitialized = false;

        [SerializeField, NaughtyAttributes.ReadOnly] private string m_targetID;
        public string TargetID
        {
            // An ID that was set or cached earlier wins. Otherwise the ID from the nearest
            // IIDProvider on this object or its ancestors is cached. A missing provider, a result
            // that is not a string, or Guid.Empty's string gives null and is not cached, so the
            // lookup runs again on the next read. An empty m_targetID counts as unset.
            get
            {
                if (!string.IsNullOrEmpty(m_targetID))
                {
                    return m_targetID;
                }

                if (GetComponentInParent<IIDProvider>()?.ProvideID() is not string id || id == Guid.Empty.ToString())
                {
                    return null;
                }

                m_targetID = id;
                return m_targetID;
            }
            set
            {
                m_targetID = value;
            }
        }

        /// <summary>
        /// Zenject method injection; all three services stay null until it runs.
        /// </summary>
        [Inject]
        private void Construct(ISelectHoverService selectHoverService, IFocusSelectableService focusSelectableService, IGameObjectFactoryService gameObjectFactoryService)
        {
            m_selectionService = selectHoverService;
            m_focusService = focusSelectableService;
            m_gameObjectFactoryService = gameObjectFactoryService;
        }

        /// <summary>
        /// Removing the handler does nothing if Init never added it. Clearing the selection while
        /// this object is selected stops the service from pointing at a destroyed component, and
        /// the deselect callbacks run before OnDestroyed.
        /// </summary>
        private void OnDestroy()
        {
            m_focusService.OnFocusTargetsChanged -= SetIsFocused;

            if (IsSelected)
            {
                m_selectionService.SetSelection(null);
            }

            OnDestroyed?.Invoke();
        }

        private void OnEnable()
        {
            if (!m_isInitialized)
            {
                return;
            }

            SetIsFocused(m_focusService.FocusTargetIDs);

            OnEnabled?.Invoke();
        }
        private void OnDisable()
        {
            OnDisabled?.Invoke();
        }

        private void Start()
        {
            if (!m_isInitialized)
            {
                Init();
            }
        }

        /// <summary>
        /// A view model passed in here is used as is. Otherwise one is looked up through
        /// IViewModelConnection on this GameObject. Setting m_isInitialized early makes Start skip
        /// a second Init.
        /// </summary>
        public void Init(IGameObjectViewModel viewModel = null)
        {
            m_focusService.OnFocusTargetsChanged += SetIsFocused;

            m_isInitialized = true;
            ConnectedViewModel = viewModel;

            if (ConnectedViewModel == null)
            {
                CheckViewModelConnection();
            }

            // The checks use ConnectedViewModel, including one found by CheckViewModelConnection.
            // With no view model both checks return true.
            if (ShouldGetMeshHandlers(ConnectedViewModel))
            {
                AddMeshHandlers();
            }

            if (ShouldGetOutline(ConnectedViewModel))
            {
                AddOutline();
            }

            // Everything below needs a view model; without one, the Selectable gets only mesh
            // handlers and an outline.
            if (ConnectedViewModel != null)
            {
                // This overwrites any earlier TargetID. A null result lets the getter fall back to
                // an IIDProvider later.
                TargetID = GetID(ConnectedViewModel);

                // This runs after AddMeshHandlers, so handlers that were just added also get the
                // per-type settings.
                SetViewModelMeshHandlers();

                // Apart from AddProbeTarget, each of these methods checks its own narrower
                // interface or type and does nothing when the view model doesn't match. A probe
                // target can therefore gain several providers or none.
                if (ConnectedViewModel is IProbeTarget)
                {
                    AddProbeTarget(ConnectedViewModel);
                    AddCoordinateProvider(ConnectedViewModel);

                    AddWellProvider(ConnectedViewModel);
                    AddLogProvider(ConnectedViewModel);
                    AddTopSetProvider(ConnectedViewModel);

                    AddTargetProvider(ConnectedViewModel);
                    AddGeoTargetProvider(ConnectedViewModel);


                    AddPropertyProvider(ConnectedViewModel);
                }

                if (ConnectedViewModel is IContextMenuTarget)
                {
                    AddContextMenuRequester().MenuType = GetMenuType(ConnectedViewModel);
                }
            }

            OnSelectableInitialized?.Invoke(this);

            // Focus is applied here because the first OnEnable ran before Init and returned
            // without doing so.
            SetIsFocused(m_focusService.FocusTargetIDs);
            OnEnabled?.Invoke();
        }


        private void CheckViewModelConnection()
        {
            if (gameObject.TryGetComponent(out IViewModelConnection viewModelConnection))
            {
                ConnectedViewModel = viewModelConnection.ViewModel;
            }
        }

        /// <summary>
        /// This reads TargetID through its getter, so an ID that only becomes available later is
        /// used on the next focus change.
        /// </summary>
        private void SetIsFocused(List<string> focusTargets)
        {
            IsFocused = focusTargets.Contains(TargetID);
        }


        /// <summary>
        /// Inactive children are included; every object that carries a MeshFilter gets a
        /// MeshHandler.
        /// </summary>
        private void AddMeshHandlers()
        {
            foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>(true))
            {
                filter.gameObject.GetOrAddComponent<MeshHandler>();
            }
        }
        /// <summary>
        /// An existing OutlineHandler is reused; a missing one is created through the factory
        /// service instead of a direct AddComponent.
        /// </summary>
        private OutlineHandler AddOutline()
        {
            this.OutlineHandler = gameObject.GetComponent<OutlineHandler>();

            if (this.OutlineHandler == null)
            {
                this.OutlineHandler = m_gameObjectFactoryService.AddComponent<OutlineHandler>(gameObject);
            }

            return this.OutlineHandler;
        }

        private ProbeHoverTarget AddProbeTarget(IGameObjectViewModel viewModel)
        {
            ProbeTarget = gameObject.GetOrAddComponent<ProbeHoverTarget>();
            ProbeTarget.TitleGetter = TitleGetter.ViewModelName;

            return ProbeTarget;
        }
        /// <summary>
        /// No coordinate provider is added for view models that are not items, nor for wellbore,
        /// log, target, top set and geo target view models.
        /// </summary>
        private ProbeCoordinateProvider AddCoordinateProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is not IItemViewModel)
            {
                return null;
            }

            PropertyProvider = null;

            if (viewModel is WellBoreViewModel || viewModel is LogViewModel || viewModel is TargetViewModel || viewModel is TopSetViewModel || viewModel is GeoTargetViewModel)
            {
                return null;
            }

            return CoordinateProvider = gameObject.GetOrAddComponent<ProbeCoordinateProvider>();
        }
        /// <summary>
        /// Exactly one provider type is chosen: grids get the grid provider, logs get the log
        /// provider filled with the log item, and every other item view model gets the generic one.
        /// The chosen provider then receives the item view model.
        /// </summary>
        private ProbePropertyProviderBase AddPropertyProvider(IGameObjectViewModel viewModel)
        {
            var itemViewModel = viewModel as IItemViewModel;

            if (itemViewModel == null)
            {
                return null;
            }

            PropertyProvider = null;

            if (viewModel is Grid3DViewModel)
            {
                PropertyProvider = gameObject.GetOrAddComponent<ProbeGridPropertyProvider>();
            }
            else if (viewModel is LogViewModel log)
            {
                var logPropertyProvider = gameObject.GetOrAddComponent<ProbeLogPropertyProvider>();
                logPropertyProvider.Log = log.Item;
                PropertyProvider = logPropertyProvider;
            }
            else
            {
                PropertyProvider = gameObject.GetOrAddComponent<ProbePropertyProvider>();
            }

            PropertyProvider.ItemViewModel = itemViewModel;

            return PropertyProvider;
        }

        private void AddWellProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is IProbeWellTarget probeWellTarget)
            {
                gameObject.GetOrAddComponent<ProbeWellProvider>().WellBore = probeWellTarget.WellBore;
            }
        }

        private void AddTopSetProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is IProbeTopSetTarget probeTopSetTarget)
            {
                gameObject.GetOrAddComponent<ProbeTopSetProvider>().TopSet = probeTopSetTarget.TopSet;
            }
        }

        private void AddTargetProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is IProbeTargetTarget probeTargetTarget)
            {
                gameObject.GetOrAddComponent<ProbeTargetProvider>().Target = probeTargetTarget.Target;
            }
        }

        private void AddGeoTargetProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is IProbeGeoTargetTarget probeGeoTargetTarget)
            {
                gameObject.GetOrAddComponent<ProbeGeoTargetProvider>().GeoTarget = probeGeoTargetTarget.GeoTarget;
            }
        }

        private void AddLogProvider(IGameObjectViewModel viewModel)
        {
            if (viewModel is IProbeLogTarget probeLogTarget)
            {
                gameObject.GetOrAddComponent<ProbeLogProvider>().WellBore = probeLogTarget.WellBore;
            }
        }

        private ContextMenuRequester AddContextMenuRequester()
        {
            ContextRequester = gameObject.GetComponent<ContextMenuRequester>();

            if (ContextRequester == null)
            {
                ContextRequester = m_gameObjectFactoryService.AddComponent<ContextMenuRequester>(gameObject);
            }

            return ContextRequester;
        }

        private MeshCombineHandler AddMeshCombineHandler()
        {
            return MeshCombineHandler = gameObject.GetOrAddComponent<MeshCombineHandler>();
        }

        /// <summary>
        /// The child is created once on demand and reused afterwards. Because it is parented with
        /// worldPositionStays false, it starts at this transform's origin with identity rotation
        /// and unit local scale.
        /// </summary>
        public AttachedObjectsParent GetOrAddAttachedObjectsParent()
        {
            if (AttachedObjectsParent != null)
            {
                return AttachedObjectsParent;
            }

            var attachedObjectsParent = new GameObject("AttachedObjects");
            attachedObjectsParent.transform.SetParent(transform, false);

            AttachedObjectsParent = attachedObjectsParent.AddComponent<AttachedObjectsParent>();
            AttachedObjectsParent.Initialize(this);
            AttachedObjectsParent.gameObject.AddComponent<UniformGlobalScale>();


            return AttachedObjectsParent;
        }

        public void SetIsLocked(bool value)
        {
            IsLocked = value;
            OnLockChanged?.Invoke(value);
        }

        /// <summary>
        /// A LogViewModel turns off simplification and uses the collider mesh for outlines and as
        /// an independent collider. For every other view model, both collider flags stay false.
        /// </summary>
        private void SetViewModelMeshHandlers()
        {
            foreach (MeshHandler meshHandler in GetComponentsInChildren<MeshHandler>(true))
            {
                meshHandler.AllowSimplify = AllowSimplifyMesh(ConnectedViewModel);
                meshHandler.UseColliderMeshForOutline = UseColliderForOutline(ConnectedViewModel);
                meshHandler.IndependentColliderMesh = UseIndependentColliderMesh(ConnectedViewModel);
            }
        }

        private string GetID(IGameObjectViewModel viewModel)
        {
            return (viewModel as IItemViewModel)?.Item?.ItemId;
        }

        private bool UseIndependentColliderMesh(IGameObjectViewModel viewModel)
        {
            return viewModel is LogViewModel;
        }

        private bool UseColliderForOutline(IGameObjectViewModel viewModel)
        {
            return viewModel is LogViewModel;
        }

        /// <summary>
        /// Grids and logs give false, and so does a surface whose Representation is POINTSET. Any
        /// other surface representation, and every other view model, gives true.
        /// </summary>
        private bool AllowSimplifyMesh(IGameObjectViewModel viewModel)
        {
            if (viewModel is Grid3DViewModel ||
                viewModel is LogViewModel)
            {
                return false;
            }

            if (viewModel is SurfaceViewModel surfaceViewModel)
            {
                Representation representation = surfaceViewModel.Item.Representation;
                if (representation == Representation.POINTSET)
                {
                    return false;
                }
                if (representation == Representation.POLYLINESET)
                {
                    return true;
                }
            }

            return true;
        }
        /// <summary>
        /// Surfaces with trimesh parts and area view models get no mesh handlers; all others do.
        /// </summary>
        private bool ShouldGetMeshHandlers(IGameObjectViewModel viewModel)
        {
            if (viewModel is SurfaceViewModel surfaceViewModel)
            {
                return !surfaceViewModel.Item.HasTrimeshParts;
            }

            return viewModel is not AreaViewModel;
        }
        /// <summary>
        /// Follows the same rule as ShouldGetMeshHandlers, except that log sets and logs also get
        /// no outline.
        /// </summary>
        private bool ShouldGetOutline(IGameObjectViewModel viewModel)
        {
            if (viewModel is SurfaceViewModel surfaceViewModel)
            {
                return !surfaceViewModel.Item.HasTrimeshParts;
            }

            return viewModel is not AreaViewModel &&
                   viewModel is not LogSetViewModel &&
                   viewModel is not LogViewModel;
        }
        private ContextMenuType GetMenuType(IGameObjectViewModel viewModel)
        {
            if (viewModel is Grid3DViewModel)
            {
                return ContextMenuType.Grid3D;
            }
            return ContextMenuType.GeoModelItem;
        }
    }
}
