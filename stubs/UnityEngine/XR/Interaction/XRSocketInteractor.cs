// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRSocketInteractor (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRSocketInteractor : XRBaseInteractor
    {
        public bool showInteractableHoverMeshes { get; set; } = true;
        public bool socketActive { get; set; } = true;
    }
}
