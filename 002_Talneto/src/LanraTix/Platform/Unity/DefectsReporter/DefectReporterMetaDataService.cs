/*
 * Keeps Unity's crash report user metadata current with the signed-in account and the selected
 * project. GetMetaData builds a fresh dictionary of strings from the cloud account, the project
 * service, the collaboration service and the Photon offline flag, writing NONE where no account or
 * project is present. Each of five triggers (sign-in, sign-out, project view model change, project
 * load and project close) rebuilds it and pushes every entry to CrashReportHandler. Sign-in,
 * sign-out and view model subscriptions are made in the constructor, while load and close arrive
 * through the handler interfaces.
 */
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine.CrashReportHandler;

namespace Talneto.LanraTix.Platform.Unity.DefectsReporter
{
	public class DefectReporterMetaDataService : IDefectReporterMetaDataService, 
												 IProjectLoadHandler,  IProjectCloseHandler
	{
		private readonly ISignInService m_signInService;
		private readonly ILanraTixCloudService m_lanraTixCloudService;
		private readonly IProjectService m_projectService;
		private readonly ICollaborationService m_collaborationService;
		
		public int ProjectLoadCallbackIndex { get; }
		public int ProjectCloseCallbackIndex { get; }

		public DefectReporterMetaDataService(ISignInService signInService, 
			ILanraTixCloudService lanraTixCloudService, 
			IProjectService projectService, ICollaborationService collaborationService)
		{
			m_signInService = signInService;
			m_lanraTixCloudService = lanraTixCloudService;
			m_projectService = projectService;
			m_collaborationService = collaborationService;
			
			// Handlers are attached as soon as the service is constructed, so metadata updates can
			// happen before any project loads.
			m_signInService.OnSignedIn += m_signInService_OnSignedIn;
			m_signInService.OnSignedOut += m_signInService_OnSignedOut;
			
			m_projectService.ProjectViewModelChanged += m_projectService_ProjectViewModelChanged;
		}

		public void OnProjectClose()
		{
			var dic = GetMetaData();

			foreach (KeyValuePair<string, string> keyValuePair in dic)
			{
				// SetUserMetadata overwrites per key, so keys the dictionary leaves out keep any
				// value an earlier push wrote.
				CrashReportHandler.SetUserMetadata(keyValuePair.Key, keyValuePair.Value);
			}
		}

		public void OnProjectLoad()
		{
			var dic = GetMetaData();

			foreach (KeyValuePair<string, string> keyValuePair in dic)
			{
				CrashReportHandler.SetUserMetadata(keyValuePair.Key, keyValuePair.Value);
			}
		}

		private void m_projectService_ProjectViewModelChanged(object sender, ProjectViewModelChanged e)
		{
			var dic = GetMetaData();

			foreach (KeyValuePair<string, string> keyValuePair in dic)
			{
				CrashReportHandler.SetUserMetadata(keyValuePair.Key, keyValuePair.Value);
			}
		}

		private void m_signInService_OnSignedOut()
		{
			var dic = GetMetaData();

			foreach (KeyValuePair<string, string> keyValuePair in dic)
			{
				CrashReportHandler.SetUserMetadata(keyValuePair.Key, keyValuePair.Value);
			}
		}

		private void m_signInService_OnSignedIn()
		{
			var dic = GetMetaData();

			foreach (KeyValuePair<string, string> keyValuePair in dic)
			{
				CrashReportHandler.SetUserMetadata(keyValuePair.Key, keyValuePair.Value);
			}
		}

		/// <summary>
		/// Keys are distinct fixed literals, so Dictionary.Add never meets a duplicate. Each call
		/// returns a new dictionary.
		/// </summary>
		public Dictionary<string, string> GetMetaData()
		{
			var metaDataDictionary = new Dictionary<string, string>();

			if (m_lanraTixCloudService.Account.Current != null)
			{
				// The whole current account object is also serialized to JSON as one entry.
				var json = JsonSerializer.Serialize(m_lanraTixCloudService.Account.Current);

				metaDataDictionary.Add("CurrentUser Name", m_lanraTixCloudService.Account.Current.Name);
				metaDataDictionary.Add("CurrentUser Id", m_lanraTixCloudService.Account.Current.Id);
				metaDataDictionary.Add("CurrentUser json", json);
			}
			else
			{
				metaDataDictionary.Add("CurrentUser Name", "NONE");
				metaDataDictionary.Add("CurrentUser Id", "NONE");
				metaDataDictionary.Add("CurrentUser json", "NONE");
			}
			
			if (m_projectService.SelectedProject != null)
			{
				metaDataDictionary.Add("SelectedProject Name", m_projectService.SelectedProject.Name);
				metaDataDictionary.Add("SelectedProject Id", m_projectService.SelectedProject.Id);
				metaDataDictionary.Add("SelectedProject LastViewedTime", m_projectService.SelectedProject.LastViewedTime);
				metaDataDictionary.Add("SelectedProject Start", m_projectService.SelectedProject.Start);
				metaDataDictionary.Add("SelectedProject NrOfNotifications", m_projectService.SelectedProject.NrOfNotifications.ToString());

				// With a selected project but null participants, no participants key is written at
				// all. An empty list gives an empty string.
				if (m_projectService.SelectedProject.Participants != null)
				{
					metaDataDictionary.Add("SelectedProject Participants", 
										   string.Join(", ", m_projectService.SelectedProject.Participants
												                             .Select(u => u.Name)));
				}

				// Collaboration, offline mode and live-user count are added only when a project is
				// selected; the branch below has no NONE entries for them.
				metaDataDictionary.Add("Collaboration", $"{m_projectService.IsCollaboration()}");
				metaDataDictionary.Add("OfflineMode", $"{(global::Photon.Pun.PhotonNetwork.OfflineMode)}");
				metaDataDictionary.Add("Live users", $"{m_collaborationService.CurrentRoomPlayerCount}" );
			}
			else
			{
				metaDataDictionary.Add("SelectedProject Name", "NONE");
				metaDataDictionary.Add("SelectedProject Id", "NONE");
				metaDataDictionary.Add("SelectedProject LastViewedTime", "NONE");
				metaDataDictionary.Add("SelectedProject Start", "NONE");
				metaDataDictionary.Add("SelectedProject NrOfNotifications", "NONE");
				metaDataDictionary.Add("SelectedProject Participants", "NONE");
			}
			
			return metaDataDictionary;
		}
	}
}
