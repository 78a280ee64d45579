// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRSelectInteractor (XR Interaction Toolkit).
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRSelectInteractor : IXRInteractor
    {
        bool hasSelection { get; }
        List<IXRSelectInteractable> interactablesSelected { get; }
    }
}
