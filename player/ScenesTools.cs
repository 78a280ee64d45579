// The tools' parts of the room scene (area D): the time-step animation tool that the room's installer binds.
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Platform.Unity.Application;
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
        }
    }
}
