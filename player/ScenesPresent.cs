// The presentation and settings parts: in the sign-in scene the default device settings asset's values, the settings
// menu with its pages (the settings panel: unit, sensitivity and movement widgets, the clear-cache buttons; the microphone
// choice; the developer options) and the log console; the demo presentation's data; in the room scene the story creator
// toggle, the story creator panel and the spectator's presentation panels.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts.ScreenMainMenu;
using Talneto.LanraTix.Platform.Systems.DevOptions;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTixHead.Systems.ConsoleViewer;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.MenuPanels;
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTixPlatform.Platform.Unity.UIControl.Menus;
using Talneto.LanraTixPlatform.UIAssets.Scripts;
using Assets.Talneto.LanraTixHead.Systems.UIControls.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
    public static partial class Scenes
    {
        // Default value and global flag of each device setting, as the asset holds them (the device's own: input,
        // sensitivities, display and connection; the rest per user).
        private static readonly Dictionary<string, (object value, bool global)> s_DeviceDefaults = new Dictionary<string, (object, bool)>
        {
            // Keys are names of Settings fields, each paired with its default and global flag. For
            // example, "EyeDistance" holds 0.064f and true, and "UISize" holds 1f and false.
            ["ControllerTypeSetting"] = (0, true), ["PointerSmoothingSetting"] = (0.5f, false), ["AllowPlayerMovement"] = (true, false),
            ["ObjectMovementSensitivitySetting"] = (1f, true), ["ObjectRotationSensitivitySetting"] = (1f, true),
            ["ObjectScalingSensitivitySetting"] = (1f, true), ["PlayerMovementSensitivitySetting"] = (1f, false),
            ["PlayerRotationSensitivitySetting"] = (1f, false), ["EyeDistance"] = (0.064f, true), ["StereoMode"] = (false, true),
            ["PersonalUnitSystem"] = ("Metric", false), ["UIAuraCubeWidth"] = (1f, false), ["UIAuraCubeLength"] = (1f, false),
            ["UIAuraCylinderRadius"] = (0.6f, true), ["UISize"] = (1f, false), ["ForcePhotonOfflineMode"] = (false, true),
            ["MenuPositions"] = (new List<MenuPosition>(), false), ["OutlinesEnabled"] = (true, false),
        };

        // The device settings asset as serialized: its default settings with those values (no per-platform entries).
        private static DefaultDeviceSettings DeviceDefaults()
        {
            // Starts from a new Settings and visits each of its fields whose type implements
            // IDeviceSetting, writing that field's default value and global flag from the table.
            var defaults = new Settings();
            // GetFields with no flags returns only public fields, so non-public settings are never
            // visited.
            foreach (var field in typeof(Settings).GetFields().Where(f => typeof(IDeviceSetting).IsAssignableFrom(f.FieldType)))
            {
                var setting = field.GetValue(defaults);
                // A field missing from the table keeps the values its Settings gave it, and a key
                // that matches no field is never read. For example, the UISize field gets 1f and
                // false.
                if (s_DeviceDefaults.TryGetValue(field.Name, out var d)) { Set(setting, "m_defaultValue", d.value); Set(setting, "m_global", d.global); }
            }
            var asset = Asset<DefaultDeviceSettings>();
            // The asset holds the same Settings instance whose settings were edited above.
            Set(asset, "m_defaultSettings", defaults);
            return asset;
        }

        private static void BuildPresent(GameObject canvas)
        {
            // The settings menu: a page each for the settings, the microphone choice and the developer options, each pushed
            // by its opener.
            var menuGo = Child(canvas, "SettingsMenu");
            // The settings menu is a fading menu stack with its canvas group, container and
            // background on one object, and no icon groups.
            var menu = menuGo.AddComponent<MenuStackControllerWithFade>();
            Set(menu, "m_canvasGroup", menuGo.AddComponent<CanvasGroup>());
            Set(menu, "m_menuContainer", menuGo.GetComponent<RectTransform>());
            Set(menu, "m_backgroundImage", menuGo.AddComponent<Image>());
            Set(menu, "m_menuIconGroups", new List<MenuIconGroup>());
            var openers = Child(menuGo, "Openers");
            // The settings page is a panel of the menu. Each widget below sits on its own child of
            // that page.
            var settings = Panel(menuGo, "SettingsPanel").gameObject;
            Opener(menu, openers, "OpenSettings", settings);
            // The child is named after the widget type, and a TMP_Dropdown is added beside it and
            // stored in m_dropdown.
            Widget<PersonalUnitSystemDropdown>(settings, "m_dropdown", typeof(TMP_Dropdown));
            Widget<UnitySystemDropdown>(settings, "m_dropdown", typeof(TMP_Dropdown));
            Widget<MovementSensitivitySlider>(settings, "m_slider", typeof(Slider));
            // Button is added first, then ToggleButtonHelper. Only the last type listed, the
            // helper, goes into m_toggleButtonHelper.
            Widget<PlayerMovementToggle>(settings, "m_toggleButtonHelper", typeof(Button), typeof(ToggleButtonHelper));
            Widget<PlayerResetButton>(settings, "m_button", typeof(Button));
            // Both clear-cache buttons share a type, so each passes its own child name; otherwise
            // both would be named "ClearCacheButton". Only the project one is limited to the
            // current project.
            Set(Widget<ClearCacheButton>(settings, "m_button", typeof(Button), "ClearProjectCache"), "m_onlyForCurrentProject", true);
            Widget<ClearCacheButton>(settings, "m_button", typeof(Button), "ClearAllCaches");

            var micPage = Panel(menuGo, "MicrophonePage").gameObject;
            // The microphone widget's menu button is the Button on the opener that pushes the
            // microphone page, and its menu page is that same page.
            var mic = Widget<MicrophonesettingButton>(micPage, "m_dropdown", typeof(TMP_Dropdown), "MicrophoneSetting");
            Set(mic, "m_refreshButton", Child(mic.gameObject, "Refresh").AddComponent<Button>());
            Set(mic, "m_menuButton", Opener(menu, openers, "OpenMicrophone", micPage).GetComponent<Button>());
            Set(mic, "m_menuPage", micPage.GetComponent<RectTransform>());

            // The developer options component sits on its page itself, with its two vertex inputs
            // on children.
            var dev = Panel(menuGo, "DevOptionsPanel").gameObject.AddComponent<DevOptionsPanel>();
            Opener(menu, openers, "OpenDevOptions", dev.gameObject);
            Set(dev, "m_maxVerticesPerFrameInput", Child(dev.gameObject, "MaxVerticesPerFrame").AddComponent<TMP_InputField>());
            Set(dev, "m_maxVerticesForInstantCalcInput", Child(dev.gameObject, "MaxVerticesForInstantCalc").AddComponent<TMP_InputField>());

            var console = Child(canvas, "ConsoleCanvas");
            // The Console object holds ConsoleToUI, with its filter dropdown and text on children.
            var toUi = Child(console, "Console").AddComponent<ConsoleToUI>();
            var filters = Child(toUi.gameObject, "Filters").AddComponent<TMP_Dropdown>();
            filters.MultiSelect = true;
            Set(toUi, "filtersDropdown", filters);
            Set(toUi, "text", Child(toUi.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            var open = Child(canvas, "OpenConsole").AddComponent<OpenConsoleButton>();
            Set(open, "m_button", open.gameObject.AddComponent<Button>());
            // The open button takes the whole console canvas object, not the ConsoleToUI
            // component.
            Set(open, "m_consoleCanvas", console);
        }

        // The demo project's presentation data as a build holds it: its metadata asset in Resources, its archive in the
        // streaming assets beside the start.
        public static void RegisterPresentData()
        {
            // Both paths start from AppContext.BaseDirectory, the running app's folder, so the
            // data must sit beside it.
            Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            // EnumerateFiles without a search option reads only the top folder, so only .json
            // files directly in Resources/DemoProjectData count. A missing folder makes it throw.
            foreach (var file in Directory.EnumerateFiles(Path.Combine(AppContext.BaseDirectory, "Resources", "DemoProjectData"), "*.json"))
            {
                var demo = ScriptableObject.CreateInstance<DemoProjectData>();
                // The asset name comes from the file, while the registered key comes from the
                // JSON's Id. For example, a file "a.json" holding Id "b" is named "a" and
                // registered as "DemoProjectData/b".
                demo.name = Path.GetFileNameWithoutExtension(file);
                // PopulateObject fills the existing instance's members from the JSON instead of
                // creating a new object.
                JsonConvert.PopulateObject(File.ReadAllText(file), demo);
                Resources.Register("DemoProjectData/" + demo.Id, demo);
            }
        }

        // The room's presentation parts: the story creator toggle of the screen menu, the presentation controller with its
        // audio source, the story creator panel, the spectator panel with its step panels and overview, and the audio sync.
        private static void BuildPresentRoom()
        {
            // The room's presentation parts hang under a new canvas root of their own.
            var canvas = new GameObject("PresentationCanvas");
            canvas.AddComponent<Canvas>();
            var menu = Child(canvas, "ScreenMainMenu");
            var creatorButton = Child(menu, "StoryCreator");
            // The collection sits on the ScreenMainMenu object and holds its own transform as its
            // button container.
            var buttons = menu.AddComponent<ScreenMainMenuButtonCollection>();
            Set(buttons, "m_buttonCollection", menu.transform);
            Set(creatorButton.AddComponent<ScreenMainMenuButton>(), "m_buttonCollection", buttons);
            // The StoryCreator object carries the screen main menu button, the toggle, a Button
            // and the helper together. The toggle links to the screen button on the same object.
            var toggle = creatorButton.AddComponent<StoryCreatorToggle>();
            creatorButton.AddComponent<Button>();
            Set(toggle, "m_mainMenuButton", creatorButton.GetComponent<ScreenMainMenuButton>());
            Set(toggle, "m_toggleButtonHelper", creatorButton.AddComponent<ToggleButtonHelper>());

            var controller = canvas.AddComponent<PresentationController>();
            Set(controller, "audioSource", canvas.AddComponent<AudioSource>());
            // The collection panel becomes the controller's PresentationCollection. The creator
            // panel, both role toggles and the spectator panel are made as its children.
            var collection = controller.PresentationCollection = Panel(canvas, "PresentationCollection").gameObject;
            controller.PresentationCreatorPanel = CreatorPanel(collection);
            controller.PresenterRoleToggle = Child(collection, "PresenterRoleToggle");
            controller.SpectatorRoleToggle = Child(collection, "SpectatorRoleToggle");
            var spectator = controller.SpectatorPanel = Panel(collection, "SpectatorPanel").gameObject;
            var panel = spectator.AddComponent<SpectatorPanelController>();
            Set(panel, "PanelCanvas", spectator.GetComponent<CanvasGroup>());
            // StepPanel builds the normal and chapter step panels under the spectator, and the
            // spectator controller gets their GameObjects.
            Set(panel, "NormalPanel", StepPanel<NormalStepPanel>(spectator, "NormalStepPanel").gameObject);
            var chapter = StepPanel<ChapterStepPanel>(spectator, "ChapterStepPanel");
            // Only the chapter panel gets an image area, with the chapter image inside it.
            chapter.ImageArea = Child(chapter.gameObject, "ImageArea").GetComponent<RectTransform>();
            chapter.ChapterImage = Child(chapter.ImageArea.gameObject, "ChapterImage").AddComponent<Image>();
            Set(panel, "ChapterPanel", chapter.gameObject);
            // The audio sync component sits on the canvas root beside the controller.
            canvas.AddComponent<PresentationAudioCollaborationController>();
        }

        // The story creator: its side panel (close, publish, sync state, hold to clear the steps), woken before the editor
        // that reads its publish button, then the editor: the steps strip (the step widgets before the add button), the
        // navigation buttons and the selected step's text area (title and story, or a chapter's title); and the step widget.
        private static GameObject CreatorPanel(GameObject collection)
        {
            // The side panel and the editor are sibling children of the panel. The side panel's
            // parts are built first so the publish button exists when the editor is given it.
            var panel = Child(collection, "PresentationCreatorPanel");
            var side = Child(panel, "SidePanel");
            var publish = Child(side, "Publish").AddComponent<PresentationPublishButton>();
            publish.selectionOutline = Child(publish.gameObject, "Outline");
            publish.CheckIcon = Child(publish.gameObject, "Check");
            publish.text = Child(publish.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            var sync = Child(side, "Sync").AddComponent<SyncPresentationButton>();
            sync.SyncButton = sync.gameObject.AddComponent<Button>();
            sync.Text = Child(sync.gameObject, "Text").AddComponent<TextMeshProUGUI>();
            sync.Icon = Child(sync.gameObject, "Icon").AddComponent<Image>();
            // The rotator sits on the sync icon's own object.
            sync.Rotator = sync.Icon.gameObject.AddComponent<Rotator>();
            var clear = Child(side, "ClearSteps").AddComponent<HoldButton>();
            // The hold button's RectTransform is its "Progress" child.
            clear.RectTransform = Child(clear.gameObject, "Progress").GetComponent<RectTransform>();

            var creator = Child(panel, "Editor").AddComponent<PresentationCreatorPanelController>();
            var editor = creator.gameObject;
            // The close button lives on the side panel, although the editor's controller holds it.
            creator.CloseButton = Child(side, "Close").AddComponent<Button>();
            creator.PublishButton = publish;
            creator.ClearStepsButton = clear;
            creator.StepsScrollRect = Child(editor, "StepsArea").AddComponent<ScrollRect>();
            // With vertical scrolling off, the steps strip scrolls sideways only.
            creator.StepsScrollRect.vertical = false;
            // The Steps rect is both the scroll content and the parent for step widgets, and the
            // add button is made as its child.
            creator.StepsParent = creator.StepsScrollRect.content = Child(creator.StepsScrollRect.gameObject, "Steps").GetComponent<RectTransform>();
            creator.AddStepButton = Child(creator.StepsParent.gameObject, "AddStep").AddComponent<Button>();
            creator.SelectFirstStepButton = Child(editor, "First").AddComponent<Button>();
            creator.SelectPreviousStepButton = Child(editor, "Previous").AddComponent<Button>();
            creator.SelectNextStepButton = Child(editor, "Next").AddComponent<Button>();
            creator.SelectLastStepButton = Child(editor, "Last").AddComponent<Button>();
            // The text area holds two alternative areas: "Normal", with title and story fields,
            // and "Chapter", with a title only.
            creator.CanvasRect = Child(editor, "TextArea").GetComponent<RectTransform>();
            creator.TextArea_Normal = Child(creator.CanvasRect.gameObject, "Normal");
            StepText(creator.TextArea_Normal, PresentationStepTextField.TextType.Title);
            StepText(creator.TextArea_Normal, PresentationStepTextField.TextType.Story);
            creator.TextArea_Chapter = Child(creator.CanvasRect.gameObject, "Chapter");
            StepText(creator.TextArea_Chapter, PresentationStepTextField.TextType.Title);

            // The step widget is a separate root with a RectTransform rather than a child of the
            // panel, and is handed to the editor as its StepWidget.
            var widget = new GameObject("PresentationStepWidget", typeof(RectTransform)).AddComponent<PresentationStepWidget>();
            var go = widget.gameObject;
            widget.SelectButton = go.AddComponent<Button>();
            widget.StepIndexText = Child(go, "Index").AddComponent<TextMeshProUGUI>();
            widget.SelectionOutline = Child(go, "Outline");
            widget.RemoveButton = Child(go, "Remove").AddComponent<Button>();
            widget.ChapterButton = Child(go, "Chapter").AddComponent<Button>();
            widget.ChapterIcon = Child(go, "ChapterIcon").AddComponent<Image>();
            widget.RecordButton = Child(go, "Record").AddComponent<Button>();
            // The record button's target graphic is an Image on the button's own object.
            widget.RecordButton.targetGraphic = widget.RecordButton.gameObject.AddComponent<Image>();
            widget.SaveButton = Child(go, "Save").AddComponent<Button>();
            widget.SaveCheckmark = Child(go, "SaveCheckmark");
            widget.SwapButton = Child(go, "Swap").AddComponent<Button>();
            widget.Arrow = Child(go, "Arrow");
            // MakeAsset runs only after all of the widget's children are wired, so they are part
            // of what it receives.
            Resources.MakeAsset(go);
            creator.StepWidget = widget;
            return panel;
        }

        /// <summary>
        /// The child is named after the enum value, for example TextType.Story gives "Story", and
        /// the field keeps the same type.
        /// </summary>
        private static void StepText(GameObject area, PresentationStepTextField.TextType type) =>
            Child(area, type.ToString()).AddComponent<PresentationStepTextField>().textType = type;

        // A button of the settings menu that pushes its page (and pops it when clicked again).
        private static GameObject Opener(MenuStackController menu, GameObject openers, string name, GameObject page)
        {
            // The opener's Button and ToggleButtonHelper sit on the same object, and the helper is
            // what goes into m_button.
            var go = Child(openers, name);
            go.AddComponent<Button>();
            var opener = go.AddComponent<MenuStackControllerPanelButton>();
            Set(opener, "m_button", go.AddComponent<ToggleButtonHelper>());
            Set(opener, "m_menuPage", page.GetComponent<RectTransform>());
            Set(opener, "m_menuStackController", menu);
            return go;
        }

        private static T StepPanel<T>(GameObject parent, string name) where T : StepPanelBase
        {
            // Normal and chapter panels share this layout, with each part on a named child of the
            // panel.
            var panel = Child(parent, name).AddComponent<T>();
            var go = panel.gameObject;
            panel.TitleText = Child(go, "Title").AddComponent<TextMeshProUGUI>();
            panel.StoryText = Child(go, "Story").AddComponent<TextMeshProUGUI>();
            panel.PreviousButton = Child(go, "Previous").AddComponent<Button>();
            panel.NextButton = Child(go, "Next").AddComponent<Button>();
            panel.FinishButton = Child(go, "Finish").AddComponent<Button>();
            panel.LoadingIcon = Child(go, "Loading").AddComponent<Image>();
            panel.ExpandOverviewButton = Child(go, "ExpandOverview").AddComponent<Button>();
            panel.OverviewExpandedIcon = Child(go, "OverviewExpanded").AddComponent<Image>();
            var overview = panel.OverviewPanel = Child(go, "Overview").AddComponent<OverviewPanel>();
            overview.Panel = Child(overview.gameObject, "Panel");
            // The overview's scroll rect sits on its inner Panel, with Steps as its content. The
            // cast requires Steps to have a RectTransform.
            overview.StepsScrollRect = overview.Panel.AddComponent<ScrollRect>();
            overview.StepsParent = Child(overview.Panel, "Steps").transform;
            overview.StepsScrollRect.content = (RectTransform)overview.StepsParent;
            // With horizontal scrolling off, the overview list scrolls vertically only, unlike the
            // creator's sideways strip.
            overview.StepsScrollRect.horizontal = false;
            // The overview widget is a separate root holding both a step button and a chapter
            // button, and is passed to MakeAsset once both are wired.
            var widget = new GameObject("OverviewStepWidget", typeof(RectTransform));
            overview.OverviewStepWidget = widget.AddComponent<OverviewStepWidget>();
            overview.OverviewStepWidget.StepButton = StepButton<OverviewStepButton>(widget, "StepButton");
            var chapterButton = overview.OverviewStepWidget.ChapterButton = StepButton<OverviewChapterButton>(widget, "ChapterButton");
            // Only the chapter button gets the collapse button and its icon.
            chapterButton.collapseButton = Child(chapterButton.gameObject, "Collapse").AddComponent<Button>();
            chapterButton.collapseIcon = Child(chapterButton.gameObject, "CollapseIcon").AddComponent<Image>();
            Resources.MakeAsset(widget);
            return panel;
        }

        private static T StepButton<T>(GameObject parent, string name) where T : OverviewStepButton
        {
            // Both overview button types share these parts, each on a named child except the
            // select Button on the button's own object.
            var button = Child(parent, name).AddComponent<T>();
            button.SelectButton = button.gameObject.AddComponent<Button>();
            button.SelectionOutline = Child(button.gameObject, "Outline").AddComponent<Image>();
            button.Background = Child(button.gameObject, "Background").AddComponent<Image>();
            button.TitleText = Child(button.gameObject, "Title").AddComponent<TextMeshProUGUI>();
            button.CheckmarkIcon = Child(button.gameObject, "Checkmark").AddComponent<Image>();
            return button;
        }

        // A widget of the settings panel on its own child, with its control as a component beside it.
        private static T Widget<T>(GameObject panel, string field, params object[] control) where T : Component
        {
            // The first string in the control list names the child, falling back to T's name.
            var go = Child(panel, control.OfType<string>().FirstOrDefault() ?? typeof(T).Name);
            // Every Type is added in order. The component of the last one goes into the field, so
            // (Button, ToggleButtonHelper) stores the helper. With no Type listed, Last throws.
            foreach (var type in control.OfType<Type>()) go.AddComponent(type);
            var widget = go.AddComponent<T>();
            Set(widget, field, go.GetComponent(control.OfType<Type>().Last()));
            return widget;
        }
    }
}
