// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRHoverInteractor (XR Interaction Toolkit).
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRHoverInteractor : IXRInteractor
    {
        bool hasHover { get; }
        List<IXRHoverInteractable> interactablesHovered { get; }
    }
}
