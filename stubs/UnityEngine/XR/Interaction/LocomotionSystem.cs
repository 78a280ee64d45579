// Stand-in for UnityEngine.XR.Interaction.Toolkit.LocomotionSystem (XR Interaction Toolkit): the rig that providers move.
using Unity.XR.CoreUtils;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class LocomotionSystem : MonoBehaviour
    {
        public bool busy => false;
    }
}
