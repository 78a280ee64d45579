// The presentation and settings parts of the sign-in scene: the default device settings asset's values, the settings
// panel (unit, sensitivity and movement widgets, the clear-cache buttons), the developer options and the log console.
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Systems.DevOptions;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTixHead.Systems.ConsoleViewer;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // Default value and global flag of each device setting, as the asset holds them.
        private static readonly Dictionary<string, (object value, bool global)> s_DeviceDefaults = new Dictionary<string, (object, bool)>
        {
            ["PointerSmoothingSetting"] = (0.5f, false), ["AllowPlayerMovement"] = (true, false),
            ["ObjectMovementSensitivitySetting"] = (1f, false), ["ObjectRotationSensitivitySetting"] = (1f, false),
            ["ObjectScalingSensitivitySetting"] = (1f, false), ["PlayerMovementSensitivitySetting"] = (1f, false),
            ["PlayerRotationSensitivitySetting"] = (1f, false), ["EyeDistance"] = (0.064f, true), ["StereoMode"] = (false, true),
            ["PersonalUnitSystem"] = ("Metric", false), ["UIAuraCubeWidth"] = (1f, false), ["UIAuraCubeLength"] = (1f, false),
            ["UIAuraCylinderRadius"] = (0.6f, false), ["UISize"] = (1f, false), ["ForcePhotonOfflineMode"] = (false, true),
            ["MenuPositions"] = (new List<MenuPosition>(), false), ["OutlinesEnabled"] = (true, false),
        };

        private static void BuildPresent(GameObject canvas, BaseInstaller baseInstaller)
        {
            var defaults = new Settings();
            foreach (var field in typeof(Settings).GetFields().Where(f => typeof(IDeviceSetting).IsAssignableFrom(f.FieldType)))
            {
                var setting = field.GetValue(defaults);
                if (s_DeviceDefaults.TryGetValue(field.Name, out var d)) { Set(setting, "m_defaultValue", d.value); Set(setting, "m_global", d.global); }
            }
            Set(baseInstaller.Scriptables.scriptableObjects.OfType<DefaultDeviceSettings>().First(), "m_defaultSettings", defaults);

            var settings = Panel(canvas, "SettingsPanel").gameObject;
            Widget<PersonalUnitSystemDropdown>(settings, "m_dropdown", typeof(TMP_Dropdown));
            Widget<UnitySystemDropdown>(settings, "m_dropdown", typeof(TMP_Dropdown));
            Widget<MovementSensitivitySlider>(settings, "m_slider", typeof(Slider));
            Widget<PlayerMovementToggle>(settings, "m_toggleButtonHelper", typeof(Button), typeof(ToggleButtonHelper));
            Widget<PlayerResetButton>(settings, "m_button", typeof(Button));
            Set(Widget<ClearCacheButton>(settings, "m_button", typeof(Button), "ClearProjectCache"), "m_onlyForCurrentProject", true);
            Widget<ClearCacheButton>(settings, "m_button", typeof(Button), "ClearAllCaches");

            var dev = Panel(canvas, "DevOptionsPanel").gameObject.AddComponent<DevOptionsPanel>();
            Set(dev, "m_maxVerticesPerFrameInput", Child(dev.gameObject, "MaxVerticesPerFrame").AddComponent<TMP_InputField>());
            Set(dev, "m_maxVerticesForInstantCalcInput", Child(dev.gameObject, "MaxVerticesForInstantCalc").AddComponent<TMP_InputField>());

            var console = Child(canvas, "ConsoleCanvas");
            var toUi = Child(console, "Console").AddComponent<ConsoleToUI>();
            var filters = Child(toUi.gameObject, "Filters").AddComponent<TMP_Dropdown>();
            filters.MultiSelect = true;
            Set(toUi, "filtersDropdown", filters);
            Set(toUi, "text", Child(toUi.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            var open = Child(canvas, "OpenConsole").AddComponent<OpenConsoleButton>();
            Set(open, "m_button", open.gameObject.AddComponent<Button>());
            Set(open, "m_consoleCanvas", console);
        }

        // A widget of the settings panel on its own child, with its control as a component beside it.
        private static T Widget<T>(GameObject panel, string field, params object[] control) where T : Component
        {
            var go = Child(panel, control.OfType<string>().FirstOrDefault() ?? typeof(T).Name);
            foreach (var type in control.OfType<System.Type>()) go.AddComponent(type);
            var widget = go.AddComponent<T>();
            Set(widget, field, go.GetComponent(control.OfType<System.Type>().Last()));
            return widget;
        }
    }
}
