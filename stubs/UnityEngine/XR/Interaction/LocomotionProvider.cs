// Stand-in for UnityEngine.XR.Interaction.Toolkit.LocomotionProvider (XR Interaction Toolkit): the begin/end events of a move.
using System;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public abstract class LocomotionProvider : MonoBehaviour
    {
        public LocomotionSystem system { get; set; }
        public event Action<LocomotionSystem> beginLocomotion;
        public event Action<LocomotionSystem> endLocomotion;
    }
}
