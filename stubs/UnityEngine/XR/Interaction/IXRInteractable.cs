// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRInteractable (XR Interaction Toolkit).
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRInteractable
    {
        XRInteractionManager interactionManager { get; }
        List<Collider> colliders { get; }
        Transform transform { get; }
        Transform GetAttachTransform(IXRInteractor interactor);
        void ProcessInteractable(XRInteractionUpdateOrder.UpdatePhase updatePhase);
    }
}
