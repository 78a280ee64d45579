/*
 * Tracks the open, closed or unavailable state of each menu panel, broadcasts every change, and
 * keeps the active and opened project thumbnails. It listens to the project open and close
 * service. When a project starts opening, the projects panel is asked to close. When a project
 * closes, the panel is asked to open, but any request made while an open or close is still running
 * is forced to Closed. UI toggles read states through GetPanelState and write them through
 * RequestPanelStateChange or TogglePanelState.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels
{
    public class MenuPanelsService : IMenuPanelsService
    {
        private IProjectOpenAndCloseService m_projectOpenAndCloseService;
        private ProjectThumbnailInfo m_projectThumbnail;
        
        public event EventHandler<PanelEventArgs> PanelStateChanged;
        
        public event Action<ProjectThumbnailInfo> ActiveProjectThumbnailChanged;

        public ProjectThumbnailInfo ActiveProjectThumbnail
        {
            get => m_projectThumbnail;
            set
            {
                // Setting the same instance again raises no event, so listeners only hear real
                // changes, including a change to null.
                if (m_projectThumbnail == value) return;
                m_projectThumbnail = value;
                ActiveProjectThumbnailChanged?.Invoke(m_projectThumbnail);
            }
        }

        public ProjectThumbnailInfo OpenedProjectThumbnail { get; set; }

        /// <summary>
        /// Holds the last requested state per panel type; a type that was never requested has no
        /// entry and reads as NotAvailable.
        /// </summary>
        private Dictionary<MenuPanelType, MenuPanelState> m_states = new Dictionary<MenuPanelType, MenuPanelState>();

        public MenuPanelsService(IProjectOpenAndCloseService projectOpenAndCloseService)
        {
            m_projectOpenAndCloseService = projectOpenAndCloseService;
            m_projectOpenAndCloseService.OnStartProjectOpening += (() =>
            {
                RequestProjectPanelStateChange(MenuPanelState.Closed);
            });
            m_projectOpenAndCloseService.OnProjectClosed += ProjectClosed;
        }

        private void ProjectClosed()
        {
            // A close that happens while another project is opening keeps both thumbnails, so only
            // a plain close clears them.
            if (!m_projectOpenAndCloseService.IsOpeningProject)
            {
                ActiveProjectThumbnail = null;
                OpenedProjectThumbnail = null;
            }
            RequestProjectPanelStateChange(MenuPanelState.Open);
        }

        private void RequestProjectPanelStateChange(MenuPanelState menuPanelState)
        {
            // Overrides the request so the panel stays shut during a transition; for example,
            // ProjectClosed asks for Open but gets Closed while IsOpeningProject is still true.
            if (m_projectOpenAndCloseService.IsOpeningProject || m_projectOpenAndCloseService.IsClosingProject)
            {
                menuPanelState = MenuPanelState.Closed;
            }
            RequestPanelStateChange(MenuPanelType.Projects, menuPanelState);
        }

        public void RequestPanelStateChange(MenuPanelType menuPanelType, MenuPanelState menuPanelState)
        {
            if (m_states.ContainsKey(menuPanelType))
            {
                m_states[menuPanelType] = menuPanelState;
            }
            else
            {
                m_states.Add(menuPanelType, menuPanelState);
            }
            // Raised on every request, even when the stored state is unchanged.
            PanelStateChanged?.Invoke(this, new PanelEventArgs { Type = menuPanelType, State = menuPanelState });
        }

        public void TogglePanelState(MenuPanelType menuPanelType)
        {
            // Anything other than Open flips to Open, so a NotAvailable panel opens on its first
            // toggle.
            MenuPanelState stateToSet = GetPanelState(menuPanelType)== MenuPanelState.Open ? MenuPanelState.Closed : MenuPanelState.Open;
            RequestPanelStateChange(menuPanelType,stateToSet);
        }
        
        public MenuPanelState GetPanelState(MenuPanelType type)
        {
            if (m_states.TryGetValue(type, out MenuPanelState state))
            {
                return state;
            }
            return MenuPanelState.NotAvailable;
        }
    }
}
