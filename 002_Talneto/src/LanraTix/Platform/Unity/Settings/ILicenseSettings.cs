using System.Collections.Generic;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    /// <summary>
    /// License configurations, one for each certificate.
    /// </summary>
    public interface ILicenseSettings
    {
        /// <summary>
        /// Get the read only list of the different license configurations for the different certificates.
        /// </summary>
        public IReadOnlyList<LicenseSettings.LicenseConfiguration> LicenseConfigurationsReadOnly { get; }

        /// <summary>
        /// The igloo warning
        /// </summary>
        public string IglooLicenseWarning { get; }
    }
}
