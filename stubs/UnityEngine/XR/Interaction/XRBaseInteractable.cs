// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRBaseInteractable (XR Interaction Toolkit): an object that
// interactors hover and select, with the overridable enter/exit steps and events.
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class XRBaseInteractable : MonoBehaviour, IXRHoverInteractable, IXRSelectInteractable
    {
        private XRInteractionManager m_InteractionManager;
        private readonly List<Collider> m_Colliders = new List<Collider>();

        public XRInteractionManager interactionManager
        {
            get => m_InteractionManager;
            set { m_InteractionManager?.UnregisterInteractable(this); m_InteractionManager = value; if (isActiveAndEnabled) m_InteractionManager?.RegisterInteractable(this); }
        }

        public List<Collider> colliders => m_Colliders;
        public InteractableSelectMode selectMode { get; set; } = InteractableSelectMode.Single;
        public InteractionLayerMask interactionLayers { get; set; } = -1;
        public List<IXRSelectInteractor> interactorsSelecting { get; } = new List<IXRSelectInteractor>();
        public List<IXRHoverInteractor> interactorsHovering { get; } = new List<IXRHoverInteractor>();
        public bool isSelected => interactorsSelecting.Count > 0;
        public bool isHovered => interactorsHovering.Count > 0;
        public SelectEnterEvent selectEntered { get; set; } = new SelectEnterEvent();
        public SelectExitEvent selectExited { get; set; } = new SelectExitEvent();
        public HoverEnterEvent hoverEntered { get; set; } = new HoverEnterEvent();
        public HoverExitEvent hoverExited { get; set; } = new HoverExitEvent();

        protected virtual void Awake()
        {
            if (m_Colliders.Count == 0) m_Colliders.AddRange(GetComponentsInChildren<Collider>());
            if (m_InteractionManager == null) m_InteractionManager = XRInteractionManager.FindOrCreate();
        }

        protected virtual void Reset() { }
        protected virtual void OnEnable() => m_InteractionManager?.RegisterInteractable(this);
        protected virtual void OnDisable() => m_InteractionManager?.UnregisterInteractable(this);
        protected virtual void OnDestroy() { }

        public virtual Transform GetAttachTransform(IXRInteractor interactor) => transform;
        public virtual void ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase updatePhase) { }

        internal void SelectEntering(SelectEnterEventArgs args) => OnSelectEntering(args);
        internal void SelectEntered(SelectEnterEventArgs args) => OnSelectEntered(args);
        internal void SelectExiting(SelectExitEventArgs args) => OnSelectExiting(args);
        internal void SelectExited(SelectExitEventArgs args) => OnSelectExited(args);
        internal void HoverEntering(HoverEnterEventArgs args) => OnHoverEntering(args);
        internal void HoverEntered(HoverEnterEventArgs args) => OnHoverEntered(args);
        internal void HoverExiting(HoverExitEventArgs args) => OnHoverExiting(args);
        internal void HoverExited(HoverExitEventArgs args) => OnHoverExited(args);

        protected virtual void OnSelectEntering(SelectEnterEventArgs args) => interactorsSelecting.Add(args.interactorObject);
        protected virtual void OnSelectEntered(SelectEnterEventArgs args) => selectEntered.Invoke(args);
        protected virtual void OnSelectExiting(SelectExitEventArgs args) => interactorsSelecting.Remove(args.interactorObject);
        protected virtual void OnSelectExited(SelectExitEventArgs args) => selectExited.Invoke(args);
        protected virtual void OnHoverEntering(HoverEnterEventArgs args) => interactorsHovering.Add(args.interactorObject);
        protected virtual void OnHoverEntered(HoverEnterEventArgs args) => hoverEntered.Invoke(args);
        protected virtual void OnHoverExiting(HoverExitEventArgs args) => interactorsHovering.Remove(args.interactorObject);
        protected virtual void OnHoverExited(HoverExitEventArgs args) => hoverExited.Invoke(args);
    }
}
