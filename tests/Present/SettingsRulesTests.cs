/*
 * Starts the app twice without sign-in on the same temporary data folder. This checks that an old
 * PlayerPrefs value is moved into its setting and that settings survive a restart. Only the first
 * App gets OldPreference, which points persistentDataPath into that folder and seeds the old key.
 * The second App gets nothing, so any value it shows must come from the settings file the first
 * run wrote.
 */
using System;
using System.IO;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Xunit;

namespace Tests.Present
{
    public class SettingsRulesTests
    {
        // Before sign-in only the device's global settings take changes; an old preference moves into its setting once;
        // a restart reads the settings file back.
        [Fact]
        public void GlobalAndPersonalSettingsOldPreferencesAndARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "talneto-present-" + Guid.NewGuid().ToString("N"));
            void OldPreference()
            {
                Application.persistentDataPath = Path.Combine(data, "persistent");
                PlayerPrefs.SetFloat("ObjectMovementSensitivity", 3f);
                PlayerPrefs.Save();
            }
            using (var app = new App(signIn: false, data, OldPreference))
            {
                var settings = app.Get<IDeviceSettingsService>().Settings;
                Assert.Equal(3f, settings.ObjectMovementSensitivitySetting.Value);
                // The old key is deleted once its value has moved, so a later start has nothing
                // left to migrate.
                Assert.False(PlayerPrefs.HasKey("ObjectMovementSensitivity"));
                settings.PersonalUnitSystem.Value = "Field";
                settings.StereoMode.Value = true;
                Assert.Equal("Metric", settings.PersonalUnitSystem.Value);
                Assert.True(settings.StereoMode.Value);
            }
            using (var app = new App(signIn: false, data))
            {
                var settings = app.Get<IDeviceSettingsService>().Settings;
                // After the restart the sensitivity of 3 can only come from the settings file,
                // because the PlayerPrefs key was removed in the first run.
                Assert.Equal(3f, settings.ObjectMovementSensitivitySetting.Value);
                // StereoMode is a device-wide setting, so the true written before sign-in is read
                // back. The refused personal unit system is not checked again.
                Assert.True(settings.StereoMode.Value);
            }
        }
    }
}
