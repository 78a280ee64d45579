/*
 * Keeps a toggle button in step with whether one menu page is active in a MenuStackController, and
 * lets clicks on the button push or pop that page. Awake subscribes PageChanged to both stack
 * events and calls it once, so the toggle starts in the right state. OnDestroy removes the same
 * handlers. A click while the button is toggled on calls PopMenuPage if closing is enabled;
 * otherwise the page is pushed only when it is not already active.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using JetBrains.Annotations;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.MenuPanels
{
    public class MenuStackControllerPanelButton : MonoBehaviour
    {
        /// <summary>
        /// Toggle that mirrors the page state; SetToggle is driven from PageChanged, and
        /// IsToggledOn decides the click branch.
        /// </summary>
        [SerializeField] private ToggleButtonHelper m_button;
        [SerializeField] private RectTransform m_menuPage;
        [SerializeField] private MenuStackController m_menuStackController;
        [SerializeField] private bool m_closeMenuWhenActiveButtonClicked = true;

        private void Awake()
        {
            m_menuStackController.PagePushed += PageChanged;
            m_menuStackController.PagePopped += PageChanged;

            m_button.OnClick += OnButtonClicked;
            // PageChanged never reads its argument, so null is fine; this syncs the toggle before
            // any push or pop event has fired.
            PageChanged(null);
        }
        
        private void OnDestroy()
        {
            m_menuStackController.PagePushed -= PageChanged;
            m_menuStackController.PagePopped -= PageChanged;
            
            m_button.OnClick -= OnButtonClicked;
        }
        
        private void PageChanged(RectTransform transform)
        {
            bool isPageActive = m_menuStackController.IsPageActive(m_menuPage);
            m_button.SetToggle(isPageActive);

            // This method only ever hides the page; nothing here sets it active again.
            if (!isPageActive)
            {
                m_menuPage.gameObject.SetActive(false);
            }
        }

        private void OnButtonClicked()
        {
            // When m_closeMenuWhenActiveButtonClicked is false, a click on a toggled-on button
            // falls through to the else-if, which pushes only if the page is not already active.
            if (m_button.IsToggledOn && m_closeMenuWhenActiveButtonClicked)
            {
                if (m_menuStackController.IsPageActive(m_menuPage))
                {
                    m_menuStackController.PopMenuPage();
                }
            }
            else if (!m_menuStackController.IsPageActive(m_menuPage))
            {
                m_menuStackController.PushMenuPage(m_menuPage);
            }
            
        }
    }
}
