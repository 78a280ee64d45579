/*
 * Sets a button's interactability from the license configuration passed to EnableFeature. The
 * button is first made non-interactable, then enabled only when ButtonType is Modeling or Timeline
 * and the matching panel flag is true.
 */
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Accounts;
using Talneto.LanraTix.Platform.Unity.Licensing;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.AR.Licensing
{
	public class LicenseARButtonDisabler : LicenseBase
	{
		public LicenseType RequiredLicense = LicenseType.Viewer;
		public ButtonType ButtonType;
		public Button GameObjectsToDisable;

		public override void EnableFeature(LicenseSettings.LicenseConfiguration licenseConfig)
		{
			GameObjectsToDisable.interactable = false;
			bool isLicenseSet = false;

			if (ButtonType == ButtonType.Modeling)
				isLicenseSet = licenseConfig.ModelingPanel == true;

			if (ButtonType == ButtonType.Timeline)
				isLicenseSet = licenseConfig.TimelinePanel == true;

			// Any other button type leaves the button non-interactable.
			GameObjectsToDisable.interactable = isLicenseSet;
		}
	}
}
