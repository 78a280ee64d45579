/*
 * Connects a toggle button to one menu panel type in the menu panels service. Clicks become open
 * or close requests, and the toggle's look follows the state events the service raises for that
 * type.
 */
using System;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class MenuPanelToggle : MonoBehaviour
    {
        [SerializeField] private MenuPanelType m_menuPanelType;
        [SerializeField] private ToggleButtonHelper m_toggleUnity;
        private IMenuPanelsService m_menuPanelsService;

        public bool IsToggledOn => m_toggleUnity.IsToggledOn;

        [Inject]
        public void Construct(IMenuPanelsService menuPanelsService)
        {
            m_menuPanelsService = menuPanelsService;
        }

        private void OnEnable()
        {
            m_menuPanelsService.PanelStateChanged += OnPanelStateChanged;
            m_toggleUnity.OnClick += OnClick;

            // Syncs with the current state on enable, since events raised while disabled were
            // missed; NotAvailable shows as off.
            MenuPanelState currentState = m_menuPanelsService.GetPanelState(m_menuPanelType);
            SetToggle(currentState == MenuPanelState.Open);
        }

        private void OnDisable()
        {
            m_menuPanelsService.PanelStateChanged -= OnPanelStateChanged;
            m_toggleUnity.OnClick -= OnClick;
        }

        private void OnPanelStateChanged(object sender, PanelEventArgs e)
        {
            // Events for other panel types are ignored.
            if (e.Type != m_menuPanelType) return;

            SetToggle(e.State == MenuPanelState.Open);
        }

        private void OnClick()
        {
            // The request is based on the toggle's current reading. With MenuPanelsService, every
            // request raises PanelStateChanged, which then sets the toggle through
            // OnPanelStateChanged.
            if (!IsToggledOn)
            {
                m_menuPanelsService.RequestPanelStateChange(m_menuPanelType, MenuPanelState.Open);
            }
            else
            {
                m_menuPanelsService.RequestPanelStateChange(m_menuPanelType, MenuPanelState.Closed);
            }
        }

        private void SetToggle(bool value)
        {
            m_toggleUnity.SetToggle(value);
        }
    }
}
