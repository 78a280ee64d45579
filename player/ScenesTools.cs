// The tools' parts of the room scene (area D): the time-step animation tool and the well-core table that the room's
// installer binds, with their serialized parts; their panels stay hidden until the tool is opened.
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.WellCoreTable;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTixPlatform.Systems.Utilities.Collections;
using UnityEngine;

namespace Player
{
    public static partial class Scenes
    {
        private static void RoomToolParts(ProjectInstaller installer)
        {
            var animation = new GameObject("TimeStepAnimationTool").AddComponent<TimeStepAnimationTool>();
            animation.Tool = new GameObject("TimeStepAnimationPanel");
            animation.Tool.transform.SetParent(animation.transform);
            animation.Tool.SetActive(false);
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
    }
}
