/*
 * A main menu button that, whenever it is shown or hidden, asks its collection to check again
 * whether any button is still active, so the collection can hide itself when none is.
 */
using Talneto.LanraTixPlatform.Platform.Unity.MainMenu;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu
{
    public class ScreenMainMenuButton : MainMenuButton
    {
        [SerializeField] private ScreenMainMenuButtonCollection m_buttonCollection;


        public override void ToggleButton(bool doEnable) 
        {
            gameObject.SetActive(doEnable);

            m_buttonCollection.UpdateButtonCollection();
        }
    }
}
