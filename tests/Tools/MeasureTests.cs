using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Tools
{
    public class MeasureTests
    {
        static MeasurementTool Tool(ToolScene scene) => scene.Make("MeasurementTool", go =>
        {
            var tool = go.AddComponent<MeasurementTool>();
            go.AddComponent<MeasurementToolInputHandler>();
            tool.DistanceCanvas = new GameObject("DistanceCanvas");
            tool.DistanceLabel = tool.DistanceCanvas.AddComponent<TextMeshProUGUI>();
            tool.HelpCanvas = new GameObject("HelpCanvas", typeof(RectTransform));
            tool.HelpLabel = new GameObject("HelpLabel").AddComponent<TextMeshProUGUI>();
            tool.HelpLabel.transform.SetParent(tool.HelpCanvas.transform);
            tool.LineRenderer = go.AddComponent<LineRenderer>();
            tool.PointObject = new GameObject("Point");
        }).GetComponent<MeasurementTool>();

        static void Click(ToolScene scene, GameObject target, Vector3 at)
        {
            EngineLoop.Run(40);
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, target, at, null));
            EngineLoop.RunFrame();
        }

        [Fact]
        public void TwoClicksOnAnItemMeasureTheRealWorldDistance()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(new Vector3(0.5f, 0.5f, 0.5f));
            var target = scene.Target("T1", collection.transform);
            var tool = Tool(scene);
            var button = scene.HandMenuToggle<MeasurementToolButton>();
            EngineLoop.Run(2);
            button.onClick.Invoke();
            Assert.Equal(DisplayTool.Measure, scene.Resolve<IRayTipToolsService>().Tool);

            Click(scene, target, new Vector3(0, 0, 0));
            Click(scene, target, new Vector3(3, 0, 4) * 0.5f);
            Assert.True(tool.StartPointSet && tool.EndPointSet);
            Assert.Equal(5f, tool.DistanceInMeters, 3);
            Assert.Equal("5.00", tool.DistanceLabel.text);
        }

        [Fact]
        public void OnePointOnlyMeasuresNothingAndOtherObjectsQuickClicksAndSwitchingAwayAreIgnoredOrReset()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
            var target = scene.Target("T1", collection.transform);
            var tool = Tool(scene);
            scene.Resolve<IRayTipToolsService>().Tool = DisplayTool.Measure;

            Click(scene, new GameObject("Wall"), Vector3.one);
            Assert.False(tool.StartPointSet);
            Click(scene, target, new Vector3(1, 0, 0));
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, target, new Vector3(4, 0, 0), null));
            EngineLoop.RunFrame();
            Assert.True(tool.StartPointSet && !tool.EndPointSet);
            Assert.Equal(0f, tool.DistanceInMeters);
            Assert.False(tool.DistanceCanvas.activeSelf);

            scene.Resolve<IRayTipToolsService>().Tool = DisplayTool.None;
            EngineLoop.RunFrame();
            Assert.False(tool.StartPointSet);
        }
    }
}
