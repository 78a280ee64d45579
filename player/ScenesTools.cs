// The tools' parts of the room scene (area D): the time-step animation tool and the core table that the room's installer
// binds.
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
            // The tool's panel stays hidden until the tool is opened.
            var animation = new GameObject("TimeStepAnimationTool").AddComponent<TimeStepAnimationTool>();
            animation.Tool = new GameObject("TimeStepAnimationPanel");
            animation.Tool.transform.SetParent(animation.transform);
            animation.Tool.SetActive(false);
            Set(installer, "m_timeAnimTool", animation);

            // The core table: the table with its core collection, bounds and move limits, its two manipulators and rotator.
            var table = new GameObject("WellCoreTableTool");
            var tool = table.AddComponent<WellCoreTableTool>();
            var panel = new GameObject("WellCoreTable");
            panel.transform.SetParent(table.transform);
            panel.SetActive(false);
            var bounds = new GameObject("Bounds");
            bounds.transform.SetParent(panel.transform);
            bounds.AddComponent<BoxCollider>();
            var cores = new GameObject("Cores");
            cores.transform.SetParent(panel.transform);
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
