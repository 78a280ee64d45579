using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.UI.Generic
{
    /// <summary>
    /// A line of text telling what is being loaded.
    /// </summary>
    public class UIProgressText : MonoBehaviour
    {
        [SerializeField] private TMP_Text m_text;

        public void SetText(string text)
        {
            if (m_text != null) m_text.text = text;
        }

        public void Show() => gameObject.SetActive(true);

        public void Hide() => gameObject.SetActive(false);
    }
}
