// Stand-in for UnityEngine.XR.Interaction.Toolkit.IXRHoverInteractable (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public interface IXRHoverInteractable : IXRInteractable
    {
        bool isHovered { get; }
    }
}
