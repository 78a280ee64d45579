/*
 * Shows the signed-in user's name, email and license line, and offers three confirmed actions:
 * clearing the active project's cache, clearing every project's cache, and resetting the room.
 * Services arrive through the Zenject Construct method and are read once when the panel
 * initializes. Each action opens a yes/no dialog from ModalPanel. The Yes callback fetches its
 * service from ServiceContainer, performs the action and writes a log line, while No changes
 * nothing.
 */
using Talneto.LanraTix.Geology.Unity.Application;
using Talneto.LanraTix.Platform.AR.Dialogs;
using Talneto.LanraTix.Platform.AR.UIControl.ProjectPanels;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Geology.AR.Controls
{
	public class ARProfilePanel : ARPanelBase
	{
		[SerializeField]
		public GameObject UserNameText = null;
		[SerializeField]
		public GameObject EmailText = null;
		[SerializeField]
		public GameObject RolesText = null;

        IPlayerService m_playerService;
        ILicenseRightsService m_licenseRightsService;
        private IDisplayStringSettings m_displayStringSettings;
        ILanraTixCloudService m_cloudServices;

        
		/// <summary>
		/// Zenject calls this for method injection; the fields it sets must be filled before
		/// DoInitializePanel reads them.
		/// </summary>
		[Inject]
		public void Construct(IPlayerService playerService,
			ILicenseRightsService licenseRightsService,
			IDisplayStringSettings displayStringSettings,
			ILanraTixCloudService lanraTixCloudService)
		{
			m_playerService = playerService;
			m_licenseRightsService = licenseRightsService;
			m_displayStringSettings = displayStringSettings;
			m_cloudServices = lanraTixCloudService;
        }

		protected override void DoInitializePanel()
		{
			EmailText.GetComponent<Text>().text = GetEmail();
			UserNameText.GetComponent<Text>().text = m_playerService.GetPlayerName();
            Text rolesText = RolesText.GetComponent<Text>();
            // The suffix is empty unless the license is expired.
            var licenseTypeSuffix = GetLicenseSuffix(m_licenseRightsService.IsLicenseExpired());
            // Example: an unexpired license of type T gives "License: T " with a trailing space,
            // while an expired one appends the expired text from the display settings.
            rolesText.text = $"License: {m_licenseRightsService.GetOriginalLicenseType()} {licenseTypeSuffix}";
		}

        private string GetLicenseSuffix(bool isExpired)
        {
	        if (isExpired == false) return "";
            return this.m_displayStringSettings.DisplayNames.IsLicenseExpiredText;
        }

		private string GetEmail()
		{
			// The null-conditional covers both a missing Account and no current account; either
			// case shows "-".
			if (this.m_cloudServices.Account?.Current == null) return "-";
            return this.m_cloudServices.Account.Current.Email;
        }

        public void OnClearCacheActiveProject()
        {
            // Nothing is cleared until the user picks Yes, which runs OnYesActiveProject.
            ModalPanel.Instance().ChoiceYesNo("Are you sure to clear the cache of the current project?", OnYesActiveProject, OnNo);
        }
        public void OnClearCache()
		{
            ModalPanel.Instance().ChoiceYesNo("Are you sure you want to clear the cache of all projects?", OnYesAllProjects, OnNo);
		}

		public void OnResetRoom()
		{
			ModalPanel.Instance().ChoiceYesNo("Are you sure you want to reset the room?", OnYesResetRoom, OnNo);
		}

		/// <summary>
		/// Nothing to reset; the text fields keep what DoInitializePanel wrote.
		/// </summary>
		protected override void OnReset()
		{
		}

        private void OnYesActiveProject()
        {
            // The service is taken from ServiceContainer here, not from the injected
            // m_cloudServices field.
            ServiceContainer.Instance.GetService<ILanraTixCloudService>().Projects.ClearCacheActiveProject();
            DebugTools.Log($"Cache cleared of the ACTIVE project only");
        }

        private void OnYesAllProjects()
		{
            ServiceContainer.Instance.GetService<ILanraTixCloudService>().Projects.ClearCache();
			DebugTools.Log($"Cache cleared of the ALL projects");
        }

		private void OnYesResetRoom()
		{
			// The dispatch is not awaited, so the log line follows the dispatch call rather than
			// its completion.
			ServiceContainer.Instance.GetService<ICommandBusWithSync>().DispatchAsync(new ResetRoomCommandDto());
            DebugTools.Log($"Room has been reset");
        }

		/// <summary>
		/// No leaves the cache and the room unchanged.
		/// </summary>
		private void OnNo()
		{
		}
	}
}
