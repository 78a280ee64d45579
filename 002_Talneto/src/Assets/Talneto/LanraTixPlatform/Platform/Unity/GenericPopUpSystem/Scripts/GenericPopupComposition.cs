/*
 * Fills a popup view from a GenericPopupBuilder by setting its title, content text and buttons.
 * Set is the single entry point. It always clears existing buttons before adding new ones, so the
 * same view can be reused for successive popups.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts;
using TMPro;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupComposition : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI m_title;

        [SerializeField]
        private TextMeshProUGUI m_content;

        [SerializeField]
        private GenericPopupButtonCollection m_genericPopupButtonCollection;

        [SerializeField]
        private UnityEngine.UI.VerticalLayoutGroup m_verticalLayoutGroup;

        public void Set(GenericPopupBuilder obj)
        {
            // Without clearing first, buttons from the previously shown popup would accumulate
            // alongside the new ones.
            Clear();

            // Buttons are added in the order they appear in the builder's Buttons.
            foreach (var button in obj.Buttons)
            {
                AddButton(button);
            }

            SetTitle(obj.Title);
            SetContent(obj.Content);
        }

        private void Clear()
        {
            m_genericPopupButtonCollection.Clear();
        }

        private void SetTitle(string title)
        {
            m_title.text = title;
        }

        private void SetContent(string content)
        {
            m_content.text = content;
        }

        private void AddButton(GenericPopupBuilder.Button buttonParameters)
        {
            m_genericPopupButtonCollection.AddButton(buttonParameters);
        }
    }
}
