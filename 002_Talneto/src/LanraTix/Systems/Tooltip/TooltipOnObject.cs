/*
 * Shows a panel while the pointer is over the object, but only when there is text to show.
 * OnEnable hides it, so it never starts visible. The Text property reads null and ignores writes
 * when no text component is set.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Talneto.LanraTix.Systems.Tooltip
{
    /// <summary>
    /// A tooltip attached to an object: its panel shows while the pointer hovers the object.
    /// </summary>
    public class TooltipOnObject : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [SerializeField] private GameObject m_tooltipPanel;
        [SerializeField] private TMP_Text m_text;

        public string Text
        {
            get => m_text != null ? m_text.text : null;
            set { if (m_text != null) m_text.text = value; }
        }

        private void OnEnable() => Show(false);

        public void OnPointerEnter(PointerEventData eventData) => Show(!string.IsNullOrEmpty(Text));

        public void OnPointerExit(PointerEventData eventData) => Show(false);

        private void Show(bool show)
        {
            if (m_tooltipPanel != null) m_tooltipPanel.SetActive(show);
        }
    }
}
