// Stand-in for UnityEngine.XR.Interaction.Toolkit.SelectEnterEventArgs (XR Interaction Toolkit: who selects or hovers what).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class SelectEnterEventArgs : BaseInteractionEventArgs
    {
        public new IXRSelectInteractor interactorObject { get => (IXRSelectInteractor)base.interactorObject; set => base.interactorObject = value; }
        public new IXRSelectInteractable interactableObject { get => (IXRSelectInteractable)base.interactableObject; set => base.interactableObject = value; }
        public XRInteractionManager manager { get; set; }
    }
}
