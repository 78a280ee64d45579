/*
 * Opens and closes the main menu from a toggle button. The menu starts hidden, and each click
 * flips the helper's toggle state and then shows the menu only when the toggle is on.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu
{
    public class OpenScreenMainMenuButton : MonoBehaviour
    {
        [SerializeField] private ToggleButtonHelper m_toggleButtonHelper;
        [SerializeField] private RectTransform m_mainMenu;

        private void Awake()
        {
            m_mainMenu.gameObject.SetActive(false);

            m_toggleButtonHelper.OnClick += OnToggleButtonClicked;
        }

        private void OnDestroy()
        {
            m_toggleButtonHelper.OnClick -= OnToggleButtonClicked;
        }

        private void OnToggleButtonClicked()
        {
            m_toggleButtonHelper.SetToggle(!m_toggleButtonHelper.IsToggledOn);
            // IsToggledOn is read after SetToggle, so the menu's visibility follows the newly set
            // toggle state.
            m_mainMenu.gameObject.SetActive(m_toggleButtonHelper.IsToggledOn);
        }
    }
}
