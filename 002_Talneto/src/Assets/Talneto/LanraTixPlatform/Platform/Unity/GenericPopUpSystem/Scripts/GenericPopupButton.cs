/*
 * Wraps one popup button. MonoConstructor sets its label, tint, fill visibility and loader mode. A
 * click disables the button, swaps the label for the loader when loader mode is on, then raises
 * onClick to subscribers.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupButton : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI m_title;
        [SerializeField] private Button m_button;
        [SerializeField] private Image m_buttonImage;
        [SerializeField] private GameObject m_fill;
        
        [SerializeField] private GameObject m_loader;

        private bool m_useLoader;

        public event Action onClick;

        protected virtual void Awake()
        {
            m_button.onClick.AddListener(OnClick);
        }

        protected void OnClick()
        {
            // Disabling before raising onClick blocks a second click while handlers run; only the
            // Interactable setter turns it back on.
            m_button.interactable = false;

            if (m_useLoader)
            {
                m_loader.SetActive(true);
                m_title.gameObject.SetActive(false);
            }

            onClick?.Invoke();
        }

        /// <summary>
        /// hasFill defaults to false here, whereas GenericPopupBuilder's short AddButton passes
        /// true.
        /// </summary>
        public virtual void MonoConstructor(string title, Color color, bool useLoader = false, bool hasFill = false)
        {
            m_title.text = title;
            m_buttonImage.color = color;
            m_useLoader = useLoader;
            m_fill.SetActive(hasFill);
        }

        public bool Interactable
        {
            get => m_button.interactable;
            set => m_button.interactable = value;
        }
    }
}
