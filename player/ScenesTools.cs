// The tools' parts of the room scene (area D): the time-step animation tool and the well-core table that the room's
// installer binds, with their serialized parts (the time-step panel's controls, the table's header and filter panel);
// their panels stay hidden until the tool is opened. The sign-in scene's part: the table item and core model prefabs.
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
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
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Player
{
    public static partial class Scenes
    {
        private static void RoomToolParts(ProjectInstaller installer)
        {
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
            Set(tool, "m_wellCoreTableRotator", panel.AddComponent<WellCoreTableRotator>());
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
            var filters = Child(panel, "FilterPanel");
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
            var range = filterPanel.DepthFilterContainer.gameObject.AddComponent<ARPropertyRangeUIHandler>();
            range.Label = Child(range.gameObject, "Label").AddComponent<TextMeshProUGUI>();
            range.ResetMin = Child(range.gameObject, "ResetMin").AddComponent<Button>();
            range.ResetMax = Child(range.gameObject, "ResetMax").AddComponent<Button>();
            range.ResetRange = Child(range.gameObject, "ResetRange").AddComponent<Button>();
            range.BtnLabelMin = Child(range.gameObject, "Min").AddComponent<TMP_InputField>();
            range.BtnLabelMax = Child(range.gameObject, "Max").AddComponent<TMP_InputField>();
            (range.SliderMinHelper = Child(range.gameObject, "SliderMin").AddComponent<CanvasSliderHelper>()).gameObject.AddComponent<Slider>();
            (range.SliderMaxHelper = Child(range.gameObject, "SliderMax").AddComponent<CanvasSliderHelper>()).gameObject.AddComponent<Slider>();
            range.ColorSetTexture = Child(range.gameObject, "ColorSet").AddComponent<RawImage>();
            var depth = range.gameObject.AddComponent<CoreTableFilterControl>();
            depth.FilterManager = filterPanel;
            depth.SettingToggle = ToggleButton(depth.gameObject, "DepthToggle");
            Set(filterPanel, "m_depthUIHandler", depth);
            var toggle = ToggleButton(filters, "FilterToggle");
            Resources.MakeAsset(toggle.gameObject);
            filterPanel.GenericButtonPrefab = toggle.gameObject.AddComponent<CoreTableFilterToggle>();
            Set(filterPanel.GenericButtonPrefab, "m_label", Child(toggle.gameObject, "Label").AddComponent<TextMeshPro>());
            Set(filterPanel.GenericButtonPrefab, "m_toggleButton", toggle);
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

        // A toggle button as the UI prefabs hold it: its button and the helper showing its state.
        private static ToggleButtonHelper ToggleButton(GameObject parent, string name)
        {
            var go = Child(parent, name);
            go.AddComponent<Button>();
            return go.AddComponent<ToggleButtonHelper>();
        }
    }
}
