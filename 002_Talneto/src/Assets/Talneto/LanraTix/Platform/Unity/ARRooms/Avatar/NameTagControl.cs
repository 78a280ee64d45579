using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using TMPro;
using UnityEngine;
using Zenject;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar
{
    /// <summary>
    /// The name tag above another participant's avatar; its name is shown while the collaboration
    /// service's names are enabled.
    /// </summary>
    public class NameTagControl : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_nameText;

        private ICollaborationService m_collaborationService;

        [Inject]
        public void Construct(ICollaborationService collaborationService)
        {
            m_collaborationService = collaborationService;
        }

        /// <summary>
        /// Subscribes first and then applies the current state, so a tag made after a toggle starts
        /// in the right state.
        /// </summary>
        private void Awake()
        {
            m_collaborationService.OnNamesEnabled += OnNamesEnabled;
            ShowName(m_collaborationService.NamesEnabled);
        }

        private void OnDestroy()
        {
            if (m_collaborationService != null) m_collaborationService.OnNamesEnabled -= OnNamesEnabled;
        }

        public void SetName(string name)
        {
            if (m_nameText != null) m_nameText.text = name;
        }

        private void OnNamesEnabled(object sender, bool enabled) => ShowName(enabled);

        private void ShowName(bool show)
        {
            if (m_nameText != null) m_nameText.gameObject.SetActive(show);
        }
    }
}
