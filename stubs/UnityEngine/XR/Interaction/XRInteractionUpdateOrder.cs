// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRInteractionUpdateOrder (XR Interaction Toolkit): the update phases.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public static class XRInteractionUpdateOrder
    {
        public enum UpdatePhase { Fixed, Dynamic, Late, OnBeforeRender }
    }
}
