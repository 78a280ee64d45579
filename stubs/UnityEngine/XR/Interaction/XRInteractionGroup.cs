// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRInteractionGroup (XR Interaction Toolkit): the group's members and active one.
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRInteractionGroup : MonoBehaviour
    {
        private readonly List<IXRInteractor> m_Members = new List<IXRInteractor>();
        public IXRInteractor activeInteractor { get; private set; }
    }
}
