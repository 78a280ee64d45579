// Stand-in for UnityEngine.XR.Interaction.Toolkit.HoverExitEventArgs (XR Interaction Toolkit: who selects or hovers what).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class HoverExitEventArgs : BaseInteractionEventArgs
    {
        public new IXRHoverInteractor interactorObject { get => (IXRHoverInteractor)base.interactorObject; set => base.interactorObject = value; }
        public new IXRHoverInteractable interactableObject { get => (IXRHoverInteractable)base.interactableObject; set => base.interactableObject = value; }
        public XRInteractionManager manager { get; set; }
        public bool isCanceled { get; set; }
    }
}
