// The tools' parts of the room scene (area D): the time-step animation tool and the well-core table that the room's
// installer binds, with their serialized parts (the time-step panel's controls); their panels stay hidden until the tool
// is opened.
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
using UnityEngine;
using UnityEngine.UI;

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
            Set(installer, "wellCoreTableTool", tool);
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
