/*
 * Shows its own object when at least one direct child of m_buttonCollection has a
 * ScreenMainMenuButton and is active itself, and hides it otherwise; with no collection assigned
 * it changes nothing.
 */
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu
{
    public class ScreenMainMenuButtonCollection : MonoBehaviour
    {
        [SerializeField] private Transform m_buttonCollection;

        public void UpdateButtonCollection()
        {
            if (m_buttonCollection == null)
            {
                return;
            }

            foreach (Transform button in m_buttonCollection)
            {
                // activeSelf checks each child's own flag, so a child still counts while this
                // object itself is hidden; otherwise the collection could never turn itself back
                // on.
                if (button.gameObject.TryGetComponent(out ScreenMainMenuButton _) && 
                    button.gameObject.activeSelf)
                {
                    gameObject.SetActive(true);
                    return;
                }
            }
            
            gameObject.SetActive(false);
        }
    }
}
