using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Tooltip
{
    /// <summary>
    /// A text tooltip panel that is shown and hidden by its owner.
    /// </summary>
    public class Tooltip : MonoBehaviour
    {
        [SerializeField] private GameObject m_panel;
        [SerializeField] private TMP_Text m_text;

        public string Text
        {
            get => m_text != null ? m_text.text : null;
            set { if (m_text != null) m_text.text = value; }
        }

        public void ShowTooltip() => Panel.SetActive(true);

        public void HideTooltip() => Panel.SetActive(false);

        private GameObject Panel => m_panel != null ? m_panel : gameObject;
    }
}
