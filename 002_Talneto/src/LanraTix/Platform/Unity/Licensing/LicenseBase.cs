using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Licensing
{
    /// <summary>
    /// Base of the components that enable a feature only when the user's licence includes it.
    /// </summary>
    public abstract class LicenseBase : MonoBehaviour
    {
        protected virtual void Start()
        {
            var licenseRights = ServiceContainer.Instance.GetService<ILicenseRightsService>();
            if (licenseRights?.LicenseConfiguration != null)
            {
                EnableFeature(licenseRights.LicenseConfiguration);
            }
        }

        public abstract void EnableFeature(LicenseSettings.LicenseConfiguration licenseConfig);
    }
}
