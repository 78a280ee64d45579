/*
 * Brings the project's admin view models, item view models and windows in line with the shared
 * session when this client rejoins or when the room properties for other users become ready. The
 * listeners are attached in the constructor, so both events reach ReadViewModelsFromSession from
 * construction on. When this client is alone in the room, its own view models are written to the
 * session as the starting state; otherwise their state is applied from the session. Windows are
 * always applied from the session, and services are read last.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Windows;

namespace Talneto.LanraTix.Platform.Unity.Services
{
	public class RoomSyncService : IRoomSyncService
	{
		private IPhotonConnectionService m_photonConnection;
		private ISerializationManager m_serializationManager;
		private ILoadingPermissionService m_loadingPermissionService;
		private IProjectService m_projectService;
		private ISessionService m_sessionService;
		private IHoloWindowService m_holoWindowService;
		private ICollaborationService m_collaborationService;

		public RoomSyncService(IPhotonConnectionService photonConnection, ISerializationManager serializationManager, 
			IProjectService projectService, ILoadingPermissionService loadingPermissionService,ISessionService sessionService, 
			IHoloWindowService windowService, ICollaborationService collaborationService)
		{
			m_photonConnection = photonConnection;
			m_serializationManager = serializationManager;
			m_loadingPermissionService = loadingPermissionService;
			m_projectService = projectService;
			m_sessionService = sessionService;
			m_holoWindowService = windowService;
			m_collaborationService = collaborationService;
			AddListeners();
		}

		public void AddListeners()
		{
			// Both events share one handler, so either of them triggers a full pass.
			m_photonConnection.OnAfterRejoin += ReadViewModelsFromSession;
			m_loadingPermissionService.OnPhotonRoomPropertiesForOtherUsersReady += ReadViewModelsFromSession;
		}

		private void ReadViewModelsFromSession()
		{
			foreach (IAdminViewModel adminViewModel in m_projectService.ProjectViewModel.AdminViewModelContainer.AdminViewModels)
			{
				if(adminViewModel == null)
					continue;
				
				// A count of exactly one means this client is alone, so its local values seed the
				// session instead of being overwritten from it.
				if (m_collaborationService.CurrentRoomPlayerCount == 1)
				{
					m_sessionService.Write(adminViewModel);
				}
				else
				{
					m_serializationManager.ApplyObjectFromSession(adminViewModel);
				}
			}

			foreach (IItemViewModel itemViewModel in m_projectService.ProjectViewModel.ItemViewModels)
			{
				if(itemViewModel == null)
					continue;
				
				if (m_collaborationService.CurrentRoomPlayerCount == 1)
				{
					// write initial values
					m_sessionService.Write(itemViewModel);
				}
				else
				{
					m_serializationManager.ApplyObjectFromSession(itemViewModel);
				}
			}

			// Windows are only ever applied from the session, even for a lone player.
			foreach (var window in m_holoWindowService.Windows)
			{
				if(window == null)
					continue;
				m_serializationManager.ApplyObjectFromSession(window);
			}

			m_sessionService.ReadServices();
		}
	}
}
