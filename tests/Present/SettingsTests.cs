/*
 * Checks that the settings panel's controls write through to the device settings service and its
 * file. It also checks that the microphone page lists the plugged-in devices and records the one
 * picked. Screen finds any object by name, and Open clicks an opener then waits for a page. Both
 * helpers are internal because DevRulesTests and the presentation tests reuse them.
 */
using System.IO;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.Microphone;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Present
{
    public class SettingsTests
    {
        /// <summary>
        /// Includes inactive objects, since pages stay hidden until opened. First throws when no
        /// object has the name, and if several share it the first one found is returned.
        /// </summary>
        internal static GameObject Screen(string name) => Object.FindObjectsOfType<Transform>(true).First(t => t.name == name).gameObject;

        // Clicks the settings menu's opener and waits until it has shown its page.
        internal static void Open(App app, string opener, string page)
        {
            Screen(opener).GetComponent<Button>().onClick.Invoke();
            // Until returns whether the condition came true, so a page that never appears fails
            // here rather than in a later lookup.
            Assert.True(app.Until(() => Screen(page).activeInHierarchy));
        }

        [Fact]
        public void TheSettingsPanelsChoicesAreTheUsersAndKeptInTheSettingsFile()
        {
            using var app = new App();
            Open(app, "OpenSettings", "SettingsPanel");
            var settings = app.Get<IDeviceSettingsService>().Settings;
            Assert.Equal("Metric", settings.PersonalUnitSystem.Value);

            // Assigning value on a TMP_Dropdown fires its change event as a user pick would. Index
            // 1 is expected to map to Field here, and index 3 on the next dropdown to SI.
            Object.FindObjectOfType<PersonalUnitSystemDropdown>().GetComponent<TMP_Dropdown>().value = 1;
            Object.FindObjectOfType<UnitySystemDropdown>().GetComponent<TMP_Dropdown>().value = 3;
            Object.FindObjectOfType<MovementSensitivitySlider>().GetComponent<Slider>().value = 0.25f;
            // One click on the movement toggle turns player movement off. Both the setting and the
            // button's toggled state are checked afterwards.
            Object.FindObjectOfType<PlayerMovementToggle>().GetComponent<Button>().onClick.Invoke();

            Assert.Equal("Field", settings.PersonalUnitSystem.Value);
            Assert.Equal("SI", app.Get<IUnitSystemService>().UnitSystemName);
            Assert.Equal(0.25f, settings.ObjectMovementSensitivitySetting.Value);
            Assert.False(settings.AllowPlayerMovement.Value);
            Assert.False(Object.FindObjectOfType<PlayerMovementToggle>().GetComponent<ToggleButtonHelper>().IsToggledOn);
            // The settings file is read straight from disk, so the choices must already be saved
            // when the click and value changes return. The file must also hold the current user
            // id.
            var file = File.ReadAllText(Path.Combine(Application.persistentDataPath, "Settings", "ab00f18d-7ef9-4b14-8954-b6922715d445.json"));
            Assert.Contains("Field", file);
            Assert.Contains(DeviceSettingsService.GetUserID(), file);
        }

        // With two microphones the settings menu offers the choice: the one chosen is the recorder's and kept as the
        // SelectedMic preference; a microphone plugged in meanwhile joins the list.
        [Fact]
        public void TheMicrophoneChosenInTheSettingsIsTheRecordersAndKept()
        {
            using var app = new App();
            // Both microphones are plugged before the page opens, so the dropdown is built with
            // two options in plug order.
            Microphone.Plug("Headset");
            Microphone.Plug("Desk");
            Open(app, "OpenMicrophone", "MicrophonePage");
            var dropdown = Screen("MicrophoneSetting").GetComponent<TMP_Dropdown>();
            Assert.Equal(new[] { "Headset", "Desk" }, dropdown.options.Select(o => o.text));

            dropdown.value = 1;
            Assert.Equal("Desk", PlayerPrefs.GetString("SelectedMic"));
            // The recorder's device id is the option index: Desk at index 1 gives 1.
            Assert.Equal(1, app.Get<IMicrophoneService>().GetRecorder.PhotonMicrophoneDeviceId);

            Microphone.Plug("Webcam");
            // A microphone plugged while the page is open joins the options only after some
            // frames, so the test waits for the third.
            Assert.True(app.Until(() => dropdown.options.Count == 3));
            Assert.Equal(new[] { "Headset", "Desk", "Webcam" }, dropdown.options.Select(o => o.text));
        }
    }
}
