// The tools' parts of the room scene (area D): the time-step animation tool and the well-core table that the room's
// installer binds, with their serialized parts (the time-step panel's controls, the table's header and filter panel);
// their panels stay hidden until the tool is opened; and the tools' working objects (ruler, probe, scale bar, legend,
// clipping tool), which the AR viewer holds too. The sign-in scene's part: the table item and core model prefabs, the hand
// menu's tool buttons, core-table toggle, browser button and panel, the modelling and AI-assistant menu panels with their
// buttons, and the project explorer's clipping controls.
using System.Collections.Generic;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Photon.Pun;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Systems.Probe;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.ClippingTool;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.WellCoreTable;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.Utilities.Collections;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.TimeStepAnimation;
using TMPro;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Configurations;
using Talneto.LanraTix.Geology.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Helpers;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Unity.UIControl.CanvasUtils;
using Talneto.LanraTixPlatform.Systems.CoreTable.Scripts;
using System.Collections.Generic;
using System.Reflection;
using Meta.WitAi.Dictation;
using Meta.WitAi.TTS.Utilities;
using Talneto.LanraTix.Platform.Systems.MenuPanels;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixAR.Systems.WebView;
using Talneto.LanraTixHead.Systems.Modeling.ModelingMenu;
using Talneto.LanraTixHead.Systems.Modeling.ModelingMenu.GeoTargetModeling;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Systems.AIIntegration;
using Talneto.LanraTixPlatform.Systems.InputSystem.SpeechToText;
using Talneto.LanraTixPlatform.Systems.Pointers.PointerVisual;
using Talneto.LanraTixPlatform.Systems.WebView;
using Vuplex.WebView;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        private static void RoomToolParts(ProjectInstaller installer)
        {
            RoomToolObjects();
            var animation = new GameObject("TimeStepAnimationTool").AddComponent<TimeStepAnimationTool>();
            animation.Tool = Child(animation.gameObject, "TimeStepAnimationPanel");
            animation.Tool.SetActive(false);
            var timePanel = animation.Tool.AddComponent<TimeStepAnimationPanel>();
            foreach (var name in new[] { "m_btnClose", "m_btnBack", "m_btnForward", "m_btnReturnToStart", "m_btnForwardToEnd", "m_playBackSpeedToggle" })
                Set(timePanel, name, Child(animation.Tool, name).AddComponent<Button>());
            foreach (var name in new[] { "m_btnPlayFwd", "m_btnPlayBack", "m_btnLoop", "m_btnSelect" })
                Set(timePanel, name, ToggleButton(animation.Tool, name));
            foreach (var name in new[] { "m_dropDownAnims", "m_dropDownTime" }) Set(timePanel, name, Child(animation.Tool, name).AddComponent<TMP_Dropdown>());
            foreach (var name in new[] { "m_sliderTime", "m_playBackTimeSlider" }) Set(timePanel, name, Child(animation.Tool, name).AddComponent<Slider>());
            foreach (var name in new[] { "m_txtTitle", "m_txtDate" }) Set(timePanel, name, Child(animation.Tool, name).AddComponent<TextMeshProUGUI>());
            Set(timePanel, "m_playBackCanvasGroup", Child(animation.Tool, "PlayBackSpeed").AddComponent<CanvasGroup>());
            var markers = Child(animation.Tool, "Markers");
            Set(timePanel, "m_markerParent", markers);
            var marker = Child(markers, "Marker");
            marker.SetActive(false);
            Set(timePanel, "m_markerTemplate", marker);
            Set(installer, "m_timeAnimTool", animation);

            var tool = new GameObject("WellCoreTableTool").AddComponent<WellCoreTableTool>();
            var panel = Child(tool.gameObject, "WellCoreTable");
            panel.SetActive(false);
            var bounds = Child(panel, "Bounds");
            bounds.AddComponent<BoxCollider>();
            var cores = Child(panel, "Cores");
            Set(tool, "m_toolObject", panel);
            Set(tool, "WellCoreTable", new WellCoreTable
            {
                TableInteractable = panel.transform, WellCoreCollection = cores.AddComponent<LanraTixGridObjectCollection>(), BoundsCopy = bounds,
                ARMoveLimits = panel.AddComponent<RestrictMovement>(), ARMoveLimitWellBores = cores.AddComponent<RestrictMovement>()
            });
            Set(tool, "m_tableManipulationMediator", panel.AddComponent<ManipulationMediator>());
            Set(tool, "m_coreCollectionManipulationMediator", cores.AddComponent<ManipulationMediator>());
            var rotator = panel.AddComponent<WellCoreTableRotator>();
            Set(tool, "m_wellCoreTableRotator", rotator);
            Set(tool, "m_scrollCollection", cores.transform);
            Set(tool.Table, "m_sizeHandler", new ScrollingCollectionSizeCalculator());
            Set(installer, "wellCoreTableTool", tool);

            // The table's header (labels, pin, ruler, filter and reset buttons) and its filter panel, hidden until the filter
            // button opens it: toggles for wells, core sets and core types made from a toggle prefab, and the depth filter
            // (its range fields and sliders).
            var ui = Child(panel, "UI").AddComponent<UIWellCoreTable>();
            Set(ui, "m_tableTool", tool);
            foreach (var name in new[] { "m_activeWellBoresLabel", "m_activeSubTitleText" }) Set(ui, name, Child(ui.gameObject, name).AddComponent<TextMeshPro>());
            foreach (var name in new[] { "m_pinTableButton", "m_rulerButton" }) Set(ui, name, ToggleButton(ui.gameObject, name));
            var filterButton = ToggleButton(ui.gameObject, "m_filterPanelButton");
            Set(ui, "m_filterPanelButton", filterButton);
            Set(ui, "m_resetCoresButton", Child(ui.gameObject, "Reset").AddComponent<Button>());
            Set(ui, "m_noCoresSelectedObject", Child(ui.gameObject, "NoCores"));
            var ruler = Child(panel, "Ruler");
            ruler.SetActive(false);
            ruler.AddComponent<GrabSliderTransformer>();
            Set(ruler.AddComponent<WellCoreTableRulerBehaviour>(), "m_manipulationMediator", ruler.AddComponent<ManipulationMediator>());
            Set(ui, "m_wellCoreTableRulerBehaviour", ruler.GetComponent<WellCoreTableRulerBehaviour>());
            Set(ui, "m_rulerMonobehaviourMessages", ruler.AddComponent<MonoBehaviourMessages>());
            var filters = Child(Child(panel, "FilterPanelParent"), "FilterPanel");
            filters.SetActive(false);
            var filterPanel = filters.AddComponent<CoreTableFilterPanel>();
            Set(ui, "m_coreTableFilterManager", filterPanel);
            Set(ui, "m_coreTableFilterMonobehaviourMessages", filters.AddComponent<MonoBehaviourMessages>());
            Set(filterPanel, "m_closeButton", Child(filters, "Close").AddComponent<Button>());
            Set(filterPanel, "m_toggle", filterButton);
            filterPanel.WellBoresContainer = Child(filters, "WellBores").AddComponent<GridLayoutGroup>();
            filterPanel.CoreSetsContainer = Child(filters, "CoreSets").AddComponent<GridLayoutGroup>();
            filterPanel.TypesFilterContainer = Child(filters, "Types").AddComponent<GridLayoutGroup>();
            filterPanel.DepthFilterContainer = Child(filters, "Depth").transform;
            filterPanel.PinPanel = Child(filters, "PinPanel");
            var depth = PropertyRange(filterPanel.DepthFilterContainer.gameObject).gameObject.AddComponent<CoreTableFilterControl>();
            depth.FilterManager = filterPanel;
            depth.SettingToggle = ToggleButton(depth.gameObject, "DepthToggle");
            Set(filterPanel, "m_depthUIHandler", depth);
            var toggle = ToggleButton(filters, "FilterToggle");
            Resources.MakeAsset(toggle.gameObject);
            filterPanel.GenericButtonPrefab = toggle.gameObject.AddComponent<CoreTableFilterToggle>();
            Set(filterPanel.GenericButtonPrefab, "m_label", Child(toggle.gameObject, "Label").AddComponent<TextMeshPro>());
            Set(filterPanel.GenericButtonPrefab, "m_toggleButton", toggle);
            // The rotator's legs, header bar and filter panel, posed by the table's tilt presets (looked up by index; the
            // view model starts at the third, the table resting flat on its legs).
            Set(rotator, "m_legs", Child(panel, "Legs"));
            Set(rotator, "m_uiBar", ui.transform);
            Set(rotator, "m_uiPanelParent", filters.transform.parent);
            Set(rotator, "m_uiPanel", filters.transform);
            Set(rotator, "m_rotations", new[] { (0f, 45f, true), (45f, 90f, false), (90f, 0f, true) }.Select(r =>
            {
                var rotation = new TableRotation { NewTableAngle = r.Item2, ShowLegs = r.Item3 };
                Set(rotation, "m_originalTableAngle", r.Item1);
                return rotation;
            }).ToList());
        }

        // A range input (ARPropertyRangeUIHandler): its label, reset buttons, min and max fields and sliders, colour set image.
        private static ARPropertyRangeUIHandler PropertyRange(GameObject go)
        {
            var range = go.AddComponent<ARPropertyRangeUIHandler>();
            range.Label = Child(range.gameObject, "Label").AddComponent<TextMeshProUGUI>();
            range.ResetMin = Child(range.gameObject, "ResetMin").AddComponent<Button>();
            range.ResetMax = Child(range.gameObject, "ResetMax").AddComponent<Button>();
            range.ResetRange = Child(range.gameObject, "ResetRange").AddComponent<Button>();
            range.BtnLabelMin = Child(range.gameObject, "Min").AddComponent<TMP_InputField>();
            range.BtnLabelMax = Child(range.gameObject, "Max").AddComponent<TMP_InputField>();
            (range.SliderMinHelper = Child(range.gameObject, "SliderMin").AddComponent<CanvasSliderHelper>()).gameObject.AddComponent<Slider>();
            (range.SliderMaxHelper = Child(range.gameObject, "SliderMax").AddComponent<CanvasSliderHelper>()).gameObject.AddComponent<Slider>();
            range.ColorSetTexture = Child(range.gameObject, "ColorSet").AddComponent<RawImage>();
            return range;
        }

        // The AR viewer's tool objects, which its tools panel's toggles (tooltip, measure, legend, clipping shape and side)
        // switch: the ruler, the probe, the legend and the clipping tool.
        private static void ARViewerTools()
        {
            MeasurementToolObject();
            ProbeObject();
            LegendToolObject();
            ClippingToolObject();
        }

        // The headset's tool menus (sign-in scene): the hand menu's core-table toggle, the web browser button with its panel,
        // and the concept-modelling and AI-assistant menu panels with the hand-menu buttons that open them.
        private static void HeadsetToolMenus(GameObject canvas, HandMenuButtonCollection collection)
        {
            var coreTable = HandButton<CoreTableToolToggle>(collection, "CoreTableToggle");
            Set(coreTable, "m_toggleButtonHelper", coreTable.GetComponentInChildren<ToggleButtonHelper>());
            var web = HandButton<WebViewButton>(collection, "WebViewButton");
            Set(web, "m_applicableApplicationTypes", new List<ApplicationType> { ApplicationType.PCVR, ApplicationType.OCULUS });
            Set(web, "m_uiAuraButton", web.GetComponentInChildren<ToggleButtonHelper>());
            WebViewPanel(canvas);

            Set(HandButton<ModelingToolsButton>(collection, "ModelingToolsButton"), "m_menuPanelType", MenuPanelType.Modeling);
            ModelingPanel(MenuPanel(canvas, "Modeling", MenuPanelType.Modeling));
            Set(HandButton<MenuPanelButton>(collection, "AIAssistantButton"), "m_menuPanelType", MenuPanelType.AIAssistant);
            AIAssistantPanel(MenuPanel(canvas, "AIAssistant", MenuPanelType.AIAssistant));
        }

        // The web browser panel: the web view, its loading icon, navigation buttons and address bar.
        private static WebViewObject WebViewPanel(GameObject canvas)
        {
            var web = Child(canvas, "WebView").AddComponent<WebViewObject>();
            Set(web, "m_webView", Child(web.gameObject, "View").AddComponent<CanvasWebViewPrefab>());
            Set(web, "m_loadingIcon", Child(web.gameObject, "Loading"));
            foreach (var button in new[] { "m_backButton", "m_forwardButton", "m_refreshButton", "m_closeButton", "m_urlEnterButton" })
                Set(web, button, Child(web.gameObject, button).AddComponent<Button>());
            Set(web, "m_urlBar", Child(web.gameObject, "Url").AddComponent<TMP_InputField>());
            return web;
        }

        // The concept-modelling panel: undo, redo and the convert-items toggle, and one part an item kind (wells, geo targets
        // with their shape editors, horizons, faults, anti-collision planes, logs), each with its item dropdown, edit/create
        // tabs and create toggle.
        private static void ModelingPanel(GameObject panel)
        {
            panel.AddComponent<ModelingPanel>();
            var undo = Child(panel, "Undo");
            Set(undo.AddComponent<UndoButton>(), "m_undoButton", undo.AddComponent<Button>());
            var redo = Child(panel, "Redo");
            Set(redo.AddComponent<RedoButton>(), "m_redoButton", redo.AddComponent<Button>());
            ToolParts(Child(panel, "ConvertItems").AddComponent<ConvertItems>());
            var wells = ToolParts(Child(panel, "Wells").AddComponent<ModelPanelWells>());
            var method = new WellBoreCalculationMethods();
            Set(method, "m_default", true);
            Set(method, "m_name", "Minimum curvature");
            Set(wells, "m_calculationMethods", new List<WellBoreCalculationMethods> { method });
            var targets = ToolParts(Child(panel, "GeoTargets").AddComponent<ModelPanelGeoTarget>());
            Set(targets, "m_shapeProviders", new List<GeoTargetShapeProviderBase> { ToolParts(Child(targets.gameObject, "Point").AddComponent<GeoTargetPointMenu>()),
                ToolParts(Child(targets.gameObject, "Rectangular").AddComponent<GeoTargetRectangularMenu>()), ToolParts(Child(targets.gameObject, "Circular").AddComponent<GeoTargetCircularMenu>()),
                ToolParts(Child(targets.gameObject, "Elliptical").AddComponent<GeoTargetEllipticalMenu>()) });
            ToolParts(Child(panel, "Horizons").AddComponent<ModelPanelHorizons>());
            ToolParts(Child(panel, "Faults").AddComponent<ModelPanelFaults>());
            ToolParts(Child(panel, "AntiCollisionPlanes").AddComponent<ModelPanelAntiCollisionPlane>());
            ToolParts(Child(panel, "Logs").AddComponent<ModelPanelLogs>());
        }

        // The AI-assistant panel: record, voice and cancel buttons, the assistant dropdown, the chat and its text-box prefab,
        // and the AI service's connection; beside it the speech-to-text and text-to-speech parts of the voice SDK.
        private static void AIAssistantPanel(GameObject panel)
        {
            var holder = Child(panel, "Prefabs");
            holder.SetActive(false);
            var box = Child(holder, "TextBox").AddComponent<TextBox>();
            Set(box, "m_sourceText", Child(box.gameObject, "Source").AddComponent<TextMeshProUGUI>());
            Set(box, "m_content", Child(box.gameObject, "Content").AddComponent<TextMeshProUGUI>());
            Set(box, "m_loader", Child(box.gameObject, "Loader"));
            var assistant = ToolParts(panel.AddComponent<AIAssistantPanel>());
            Set(assistant, "m_textBox", box);
            Set(assistant, "m_textBoxParent", Child(panel, "Chat").transform);
            Set(assistant, "m_aiConnection", panel.AddComponent<AIConnection>());
            var voice = new GameObject("VoiceSDK");
            Set(voice.AddComponent<SpeechToTextVoiceSDK>(), "m_dictationService", voice.AddComponent<DictationService>());
            Set(voice.AddComponent<TextToSpeechVoiceSDK>(), "m_ttsSpeaker", voice.AddComponent<TTSSpeaker>());
        }

        // A tool part's serialized references as the scene holds them (Parts), its toggle buttons and input fields each a child
        // of its name, its pointer graphic a settings asset.
        private static T ToolParts<T>(T component) where T : Component
        {
            for (var t = component.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly))
                    if (f.FieldType == typeof(ToggleButtonHelper) && f.GetValue(component) == null) f.SetValue(component, ToggleButton(component.gameObject, f.Name));
                    else if (f.FieldType == typeof(ModelingInputField) && f.GetValue(component) == null)
                    {
                        var field = Child(component.gameObject, f.Name).AddComponent<ModelingInputField>();
                        Set(field, "m_inputField", field.gameObject.AddComponent<TMP_InputField>());
                        f.SetValue(component, field);
                    }
                    else if (f.FieldType == typeof(PointerGraphicTemplate)) f.SetValue(component, Asset<PointerGraphicTemplate>());
            return Parts(component);
        }

        // The core table's item (its buttons) and the cores' models the table loads by image format: the mesh and collider
        // a user grabs, the labels, a selectable; injected on waking as the core factory instantiates them plainly.
        private static void CoreTablePrefabs(BaseInstaller baseInstaller)
        {
            var item = baseInstaller.Scriptables.scriptableObjects.OfType<GeologyPrefabsConfiguration>().Single().CoreTableItemPrefab;
            Resources.MakeAsset(item);
            var tableItem = item.AddComponent<WellCoreTableItemBehaviour>();
            Set(tableItem, "m_buttonsParent", Child(item, "Buttons"));
            Set(tableItem, "m_returnButton", Child(item, "Return").AddComponent<Button>());
            foreach (var path in new[] { WellCoreModelGameObjectFactoryDI.Image2DPrefab, WellCoreModelGameObjectFactoryDI.Image360Prefab, WellCoreModelGameObjectFactoryDI.Image180Prefab })
            {
                var core = new GameObject(path.Substring(path.LastIndexOf('\\') + 1));
                core.AddComponent<ZenAutoInjecter>();
                core.AddComponent<ManipulationMediator>();
                var handler = Child(core, "Manipulation").AddComponent<WellCoreManipulationHandler>();
                handler.Mesh = Child(handler.gameObject, "Mesh");
                handler.Mesh.AddComponent<MeshFilter>();
                handler.Mesh.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
                handler.ColliderMesh = Child(handler.gameObject, "Collider");
                handler.ColliderMesh.AddComponent<BoxCollider>();
                handler.ColliderMesh.AddComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
                var labels = Child(core, "Labels").AddComponent<UIWellCoreLabels>();
                foreach (var name in new[] { "LabelWellCoreInfo", "LabelStartDepth", "LabelEndDepth", "LabelTitle" })
                    typeof(UIWellCoreLabels).GetField(name).SetValue(labels, Child(Child(labels.gameObject, name + "Panel"), name).AddComponent<TextMeshProUGUI>());
                foreach (var name in new[] { "LoadingParent", "TableLabelsGroup", "SliderGroup" })
                    typeof(UIWellCoreLabels).GetField(name).SetValue(labels, Child(labels.gameObject, name).AddComponent<CanvasGroup>());
                labels.LoadingIcon = (RectTransform)Child(labels.gameObject, "LoadingIcon").transform;
                labels.Mesh = handler.Mesh;
                Resources.Register(path, core);
            }
        }

        // The tools' working objects in the room scene, idle or hidden until their buttons turn them on.
        private static void RoomToolObjects()
        {
            MeasurementToolObject();
            ProbeObject();
            ScaleToolObject();
            LegendToolObject();
            ClippingToolObject();
        }

        // The ruler: its input handler (the clicked points), the line, the point marker, the distance and help labels.
        private static MeasurementTool MeasurementToolObject()
        {
            var tool = new GameObject("MeasurementTool").AddComponent<MeasurementTool>();
            tool.gameObject.AddComponent<MeasurementToolInputHandler>();
            tool.LineRenderer = tool.gameObject.AddComponent<LineRenderer>();
            tool.PointObject = Child(tool.gameObject, "Point");
            tool.DistanceCanvas = Child(tool.gameObject, "DistanceCanvas");
            tool.DistanceCanvas.AddComponent<Canvas>();
            tool.DistanceLabel = Child(tool.DistanceCanvas, "Distance").AddComponent<TextMeshProUGUI>();
            tool.HelpCanvas = Child(tool.gameObject, "HelpCanvas");
            tool.HelpCanvas.AddComponent<Canvas>();
            tool.HelpLabel = Child(Child(tool.HelpCanvas, "HelpPanel"), "Help").AddComponent<TextMeshProUGUI>();
            return tool;
        }

        // The probe: a tooltip (title, rows of values made from key and value prefabs, an unpin button) that follows the
        // pointer over an item and is pinned to the model by a click and hold.
        private static ProbeOnPointerPinnable ProbeObject()
        {
            var probe = new GameObject("Probe").AddComponent<ProbeOnPointerPinnable>();
            var tooltip = Child(probe.gameObject, "Tooltip").AddComponent<TooltipWithInfoFields>();
            var panel = Child(tooltip.gameObject, "Panel");
            panel.SetActive(false);
            Set(tooltip, "m_panel", panel);
            Set(tooltip, "m_canvasGroup", panel.AddComponent<CanvasGroup>());
            Set(tooltip, "m_title", Child(panel, "Title").AddComponent<TextMeshProUGUI>());
            Set(tooltip, "m_description", Child(panel, "Description").AddComponent<TextMeshProUGUI>());
            Set(tooltip, "m_fieldsParent", Child(panel, "Fields").transform);
            foreach (var name in new[] { "m_keyPrefab", "m_valuePrefab" })
            {
                var text = new GameObject(name.Substring(2), typeof(RectTransform)).AddComponent<TextMeshProUGUI>();
                Resources.MakeAsset(text.gameObject);
                Set(tooltip, name, text);
            }
            Set(probe, "m_tooltip", tooltip);
            Set(probe, "unpinButton", Child(panel, "Unpin").AddComponent<Button>());
            var scale = probe.gameObject.AddComponent<FixedScale>();
            scale.FixScale = Vector3.one;
            scale.enabled = false;
            Set(probe, "m_fixedScale", scale);
            return probe;
        }

        // The scale bar: a bar above its anchor with the "1 : n" text, its ticks and a close button, hidden until opened.
        private static ScaleTool ScaleToolObject()
        {
            var tool = new GameObject("ScaleTool").AddComponent<ScaleTool>();
            var bar = Child(tool.gameObject, "ScaleBar");
            bar.transform.localPosition = Vector3.up;
            bar.SetActive(false);
            Set(tool, "m_toolObject", bar);
            Set(tool, "m_anchor", tool.transform);
            Set(tool, "m_closeButton", Child(bar, "Close").AddComponent<Button>());
            Set(tool, "m_scaleText", Child(bar, "Scale").AddComponent<TextMeshProUGUI>());
            var ticks = Child(bar, "Ticks");
            Set(tool, "m_ticks", new List<ColorsetLegendTick> { Tick(ticks), Tick(ticks), Tick(ticks) });
            return tool;
        }

        // The colour legend, shown while the legend service says so: item and property names, a close button, the
        // continuous legend (colour bar, ticks made from a tick prefab, the floating tick) and the discrete one (an entry a
        // class, made from an entry prefab).
        private static ColorsetLegendTool LegendToolObject()
        {
            var tool = new GameObject("ColorsetLegendTool").AddComponent<ColorsetLegendTool>();
            var panel = Child(tool.gameObject, "Legend");
            panel.SetActive(false);
            var legend = panel.AddComponent<ColorsetLegend>();
            Set(tool, "m_colorSetLegendTool", panel);
            Set(tool, "m_colorSetLegend", legend);
            Set(legend, "m_itemName", Child(panel, "ItemName").AddComponent<TextMeshProUGUI>());
            Set(legend, "m_propertyName", Child(panel, "PropertyName").AddComponent<TextMeshProUGUI>());
            Set(legend, "m_closeButton", Child(panel, "Close").AddComponent<Button>());
            Set(legend, "m_legendCanvasGroup", panel.AddComponent<CanvasGroup>());
            Set(legend, "m_legendLayoutElement", panel.AddComponent<LayoutElement>());
            // Both legends hidden until the legend shows one.
            var bar = Child(panel, "NonDiscreteLegend").AddComponent<NonDiscreteLegend>();
            bar.gameObject.SetActive(false);
            bar.RectTransform = bar.GetComponent<RectTransform>();
            Set(bar, "m_rawImage", Child(bar.gameObject, "ColorBar").AddComponent<RawImage>());
            Set(bar, "m_floatingTick", Tick(bar.gameObject));
            var tickPrefab = Tick(bar.gameObject);
            Resources.MakeAsset(tickPrefab.gameObject);
            Set(bar, "m_tickPrefab", tickPrefab.transform);
            var ticks = Child(bar.gameObject, "Ticks");
            Tick(ticks);
            Set(bar, "m_tickCollection", ticks.GetComponent<RectTransform>());
            Set(legend, "m_nonDiscreteLegend", bar);
            var classes = Child(panel, "DiscreteLegend").AddComponent<DiscreteLegend>();
            classes.gameObject.SetActive(false);
            classes.RectTransform = classes.GetComponent<RectTransform>();
            Set(classes, "m_verticalLayoutGroup", classes.gameObject.AddComponent<VerticalLayoutGroup>());
            var entry = new GameObject("Entry", typeof(RectTransform)).AddComponent<DiscreteLegendEntry>();
            Set(entry, "m_colorImage", entry.gameObject.AddComponent<Image>());
            Set(entry, "m_text", Child(entry.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Set(entry, "m_layoutElement", entry.gameObject.AddComponent<LayoutElement>());
            Resources.MakeAsset(entry.gameObject);
            Set(classes, "m_entryPrefab", entry);
            Set(legend, "m_discreteLegend", classes);
            return tool;
        }

        // A legend or scale tick: its value text.
        private static ColorsetLegendTick Tick(GameObject parent)
        {
            var tick = Child(parent, "Tick").AddComponent<ColorsetLegendTick>();
            Set(tick, "m_valueText", tick.gameObject.AddComponent<TextMeshProUGUI>());
            return tick;
        }

        // The clipping tool: its PhotonView (whoever places it takes it over) and one shape a type, each hidden until chosen,
        // with the renderer the shape registers as clippable.
        private static ClippingToolHelper ClippingToolObject()
        {
            var tool = new GameObject("ClippingTool");
            tool.AddComponent<PhotonView>();
            var helper = tool.AddComponent<ClippingToolHelper>();
            Set(helper, "m_ownershipHandler", tool.AddComponent<OwnershipHandler>());
            Set(helper, "m_clippingShapes", new List<ClippingShapeBase>
                { ClippingShape<ClippingSphere>(tool, ClippingShapeType.Sphere), ClippingShape<ClippingBox>(tool, ClippingShapeType.Cube), ClippingShape<ClippingPlane>(tool, ClippingShapeType.Plane) });
            return helper;
        }

        private static ClippingShapeBase ClippingShape<T>(GameObject tool, ClippingShapeType type) where T : ClippingShapeBase
        {
            var shape = Child(tool, type.ToString());
            shape.SetActive(false);
            shape.AddComponent<MeshFilter>();
            shape.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard"));
            var clipping = shape.AddComponent<T>();
            Set(clipping, "m_clippingShapeType", type);
            return clipping;
        }

        // The hand menu's tools: a sub-menu button, shown while one of its tools can be used, with the ruler, probe, scale
        // bar and legend buttons.
        private static void HandToolButtons(HandMenuButtonCollection handButtons)
        {
            var tools = HandMenuEntry(handButtons, "ToolsButton");
            var collection = Child(tools.transform.Find("Content").gameObject, "ToolButtons").AddComponent<HandMenuButtonCollection>();
            Set(collection, "m_isSubMenu", true);
            HandButton<MeasurementToolButton>(collection, "MeasurementToolButton");
            HandButton<ProbeButton>(collection, "ProbeButton");
            HandButton<ScaleToolButton>(collection, "ScaleToolButton");
            HandButton<LegendToolButton>(collection, "LegendToolButton");
        }

        // The project explorer panel's clipping controls: the shape dropdown and the clip side toggle.
        private static void ClippingControls(GameObject panel)
        {
            var shapes = Child(panel, "ClippingShapes");
            Set(shapes.AddComponent<ClippingShapesDropdown>(), "m_dropdown", shapes.AddComponent<TMP_Dropdown>());
            var side = ToggleButton(panel, "ClipSide");
            Set(side.gameObject.AddComponent<ClipSideToggle>(), "m_toggleButtonHelper", side);
        }

        // A toggle button as the UI prefabs hold it: its button and the helper showing its state.
        private static ToggleButtonHelper ToggleButton(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<Button>();
            return go.AddComponent<ToggleButtonHelper>();
        }
    }
}
