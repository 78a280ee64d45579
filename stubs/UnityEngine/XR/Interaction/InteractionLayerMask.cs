// Stand-in for UnityEngine.XR.Interaction.Toolkit.InteractionLayerMask (XR Interaction Toolkit): a 32-bit layer mask.
namespace UnityEngine.XR.Interaction.Toolkit
{
    public struct InteractionLayerMask
    {
        private int m_Mask;
        public int value { get => m_Mask; set => m_Mask = value; }
        public static implicit operator int(InteractionLayerMask mask) => mask.m_Mask;
        public static implicit operator InteractionLayerMask(int intVal) => new InteractionLayerMask { m_Mask = intVal };
    }
}
