// Stand-in for UnityEngine.XR.Interaction.Toolkit.InteractableSelectMode (XR Interaction Toolkit).
namespace UnityEngine.XR.Interaction.Toolkit
{
    public enum InteractableSelectMode { Single, Multiple }
}
