/*
 * Adapts a menu for the PCIGLOO application type and does nothing in any other type. On Start it
 * resets the local scale and, if a MenuPanel is present, makes it keep its position and use user
 * menu scaling. It then passes the serialized default position and flip flag to the required
 * UIAuraMenuConnection and turns on scaling in the required MenuScaler.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl;

namespace Talneto.LanraTixHead.Systems.UIAura.Scripts
{
    /// <summary>
    /// The RequireComponent attributes make sure the GetComponent calls in Start find both
    /// components.
    /// </summary>
    [RequireComponent(typeof(UIAuraMenuConnection))]
    [RequireComponent(typeof(MenuScaler))]
    public class UIAuraIglooConnection : MonoBehaviour
    {
        [SerializeField] private Vector3 m_defaultPosition;
        [SerializeField] private bool m_flipRotation;

        private UIAuraMenuConnection m_menuConnection;
        private ApplicationType m_applicationType;
        private MenuScaler m_menuScaler;

        [Inject]
        private void Construct(ApplicationType applicationType) 
        {
            m_applicationType = applicationType;
        }

        private void Start()
        {
            if (m_applicationType != ApplicationType.PCIGLOO)
            {
                return;
            }
            // The scale is reset to one before the MenuScaler's scaling is switched on.
            transform.localScale = Vector3.one;

            if(TryGetComponent(out MenuPanel menuPanel))
            {
                menuPanel.OpenPanelOption = WhereToOpenPanel.KeepPosition;
                menuPanel.UseUserMenuScaling = true;
            }


            m_menuConnection = GetComponent<UIAuraMenuConnection>();
            m_menuConnection.ForceIglooSettings(m_defaultPosition, m_flipRotation);

            m_menuScaler = GetComponent<MenuScaler>();
            m_menuScaler.ScalingEnabled = true;

        }
    }
}
