// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRInteractionGroup (XR Interaction Toolkit): the group's members and active one.
using System.Collections.Generic;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRInteractionGroup : MonoBehaviour
    {
        private readonly List<IXRInteractor> m_Members = new List<IXRInteractor>();
        public IXRInteractor activeInteractor { get; private set; }
        public void AddGroupMember(IXRInteractor interactor) { if (!m_Members.Contains(interactor)) m_Members.Add(interactor); }
        public bool RemoveGroupMember(IXRInteractor interactor) { if (activeInteractor == interactor) activeInteractor = null; return m_Members.Remove(interactor); }
        public void GetGroupMembers(List<IXRInteractor> results) { results.Clear(); results.AddRange(m_Members); }
    }
}
