// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRSelectInteractable (XR Interaction Toolkit).
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRSelectInteractable : IXRInteractable
    {
        bool isSelected { get; }
        List<IXRSelectInteractor> interactorsSelecting { get; }
        InteractableSelectMode selectMode { get; }
    }
}
