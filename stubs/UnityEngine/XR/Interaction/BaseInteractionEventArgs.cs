// Stand-in for UnityEngine.XR.Interaction.Toolkit.BaseInteractionEventArgs (XR Interaction Toolkit: who selects or hovers what).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class BaseInteractionEventArgs
    {
        public IXRInteractor interactorObject { get; set; }
        public IXRInteractable interactableObject { get; set; }
    }
}
