// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRInteractor (XR Interaction Toolkit).
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRInteractor
    {
        XRInteractionManager interactionManager { get; }
        Transform transform { get; }
        Transform GetAttachTransform(IXRInteractable interactable);
        void GetValidTargets(List<IXRInteractable> targets);
    }
}
