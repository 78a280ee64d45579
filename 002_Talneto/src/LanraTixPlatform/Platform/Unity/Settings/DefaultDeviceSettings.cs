/*
 * Maps application types to default Settings. GetDefaultSettings returns the Settings of the first
 * entry whose type matches, or the general default when no entry matches.
 */
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Platform.Unity.Settings
{
    [System.Serializable]
    public class PlatformDefaultDeviceSettings
    {
        [SerializeField] private ApplicationType m_applicableApplicationType;
        [SerializeField] private Talneto.LanraTix.Platform.Unity.Services.Settings m_settings;
        public ApplicationType ApplicableApplicationType => m_applicableApplicationType;
        public Talneto.LanraTix.Platform.Unity.Services.Settings Settings => m_settings;
    }
    
    public class DefaultDeviceSettings : ScriptableObject
    {
        [SerializeField]
        private Talneto.LanraTix.Platform.Unity.Services.Settings m_defaultSettings;

        [SerializeField]
        private List<PlatformDefaultDeviceSettings> m_settingsList;

        public Talneto.LanraTix.Platform.Unity.Services.Settings GetDefaultSettings(ApplicationType applicationType)
        {
            // When several entries share the same type, the first one wins.
            var settings = m_settingsList.FirstOrDefault(x => x.ApplicableApplicationType == applicationType);
            // A matching entry returns its own Settings even if that field was never assigned, and
            // the general default is then not used.
            if (settings != null)
                return settings.Settings;
            return m_defaultSettings;
        }
    }
}
