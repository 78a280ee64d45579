// Stand-in for UnityEngine.XR.Interaction.Toolkit.SelectExitEventArgs (XR Interaction Toolkit: who selects or hovers what).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class SelectExitEventArgs : BaseInteractionEventArgs
    {
        public new IXRSelectInteractor interactorObject { get => (IXRSelectInteractor)base.interactorObject; set => base.interactorObject = value; }
        public new IXRSelectInteractable interactableObject { get => (IXRSelectInteractable)base.interactableObject; set => base.interactableObject = value; }
        public XRInteractionManager manager { get; set; }
        public bool isCanceled { get; set; }
    }
}
