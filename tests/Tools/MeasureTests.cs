/*
 * Checks the measurement tool in a ToolScene by sending clicks on a horizon item, placed inside a
 * scaled collection, through ISelectHoverService. Shown distances are in real-world units, that
 * is, scene distance divided by the collection's scale. The second test checks one-point,
 * wrong-target, quick-click and tool-switch cases.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using UnityEngine;
using Xunit;

namespace Tests.Tools
{
    public class MeasureTests
    {
        static void Click(ToolScene scene, GameObject target, Vector3 at)
        {
            // Lets 40 frames pass before each click. A click sent without this wait, as in the
            // second test, is ignored as too quick.
            EngineLoop.Run(40);
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, target, at, null));
            EngineLoop.RunFrame();
        }

        static GameObject Horizon(ToolScene scene, Vector3 scale) =>
            scene.Item<HorizonViewModelConnection>(new Horizon(new ItemId("H1")) { Name = "Top Reservoir" }, scene.Collection(scale).transform).gameObject;

        [Fact]
        public void TwoMeasurementsBetweenPointsClickedOnAHorizonShowTheirRealWorldDistances()
        {
            using var scene = new ToolScene();
            var horizon = Horizon(scene, new Vector3(0.5f, 0.5f, 0.5f));
            var tool = ToolScene.Find<MeasurementTool>();
            EngineLoop.Run(2);
            // Clicking the tool button selects the Measure tool on the ray tip.
            ToolScene.Click<MeasurementToolButton>();
            Assert.Equal(DisplayTool.Measure, scene.Resolve<IRayTipToolsService>().Tool);

            Click(scene, horizon, new Vector3(0, 0, 0));
            // With scale 0.5, the scene distance from the origin to (1.5, 0, 2) is 2.5, which is 5
            // in real units and shows as "5.00 m".
            Click(scene, horizon, new Vector3(3, 0, 4) * 0.5f);
            Assert.True(tool.StartPointSet && tool.EndPointSet && tool.LineRenderer.enabled && tool.DistanceCanvas.activeSelf);
            Assert.Equal("5.00 m", tool.DistanceLabel.text);

            Click(scene, horizon, new Vector3(1, 0, 0));
            // The scene distance is sqrt(3² + 4²) = 5, which is 10 at scale 0.5 and shows as "10.0
            // m".
            Click(scene, horizon, new Vector3(4, 0, 4));
            Assert.Equal("10.0 m", tool.DistanceLabel.text);

            // A short distance follows the selected unit system as well.
            scene.Resolve<IUnitSystemService>().UnitSystemName = "Field";
            Click(scene, horizon, new Vector3(1, 0, 0));
            Click(scene, horizon, new Vector3(4, 0, 4));
            // The same 10 m in the Field unit system is 10 / 0.3048 ≈ 32.8 ft.
            Assert.Equal("32.8 ft", tool.DistanceLabel.text);
        }

        [Fact]
        public void OnePointOnlyMeasuresNothingAndOtherObjectsQuickClicksAndSwitchingAwayAreIgnoredOrReset()
        {
            using var scene = new ToolScene();
            var horizon = Horizon(scene, Vector3.one);
            var tool = ToolScene.Find<MeasurementTool>();
            scene.Resolve<IRayTipToolsService>().Tool = DisplayTool.Measure;

            // A click on an object other than the horizon sets no start point.
            Click(scene, new GameObject("Wall"), Vector3.one);
            Assert.False(tool.StartPointSet);
            Click(scene, horizon, new Vector3(1, 0, 0));
            // Sent without the 40-frame wait, so the end point stays unset.
            scene.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(null, horizon, new Vector3(4, 0, 0), null));
            EngineLoop.RunFrame();
            Assert.True(tool.StartPointSet && !tool.EndPointSet);
            // With only one point, the distance is 0 and the distance canvas stays hidden.
            Assert.Equal(0f, tool.DistanceInMeters);
            Assert.False(tool.DistanceCanvas.activeSelf);

            // Switching the tool to None clears the start point already set.
            scene.Resolve<IRayTipToolsService>().Tool = DisplayTool.None;
            EngineLoop.RunFrame();
            Assert.False(tool.StartPointSet);
        }
    }
}
