/*
 * Checks the probe tool through the scene's services. In the first test a horizon is hovered with
 * the Pointer, the probe's tooltip and coordinate texts are read back, and a pointer down and up
 * on the same Pointer is expected to pin the probe under the horizon's collection. The second test
 * checks that hovering shows nothing until the probe button enables the probe, and that a second
 * click on the button hides the tooltip again.
 */
using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Systems.Probe;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Tools
{
    public class ProbeTests
    {
        /// <summary>
        /// Searches inactive children too, so the tooltip is found while hidden and IsShowing can
        /// be asserted false.
        /// </summary>
        static TooltipWithInfoFields Tooltip() => ToolScene.Find<ProbeOnPointerPinnable>().GetComponentInChildren<TooltipWithInfoFields>(true);

        [Fact]
        public void TheProbeShowsTheCoordinatesUnderThePointerAndAClickAndHoldPinsThem()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
            var target = scene.Item<HorizonViewModelConnection>(new Horizon(new ItemId("H1")) { Name = "Top Reservoir" }, collection.transform).gameObject;
            var probe = ToolScene.Find<ProbeOnPointerPinnable>();
            ToolScene.Click<ProbeButton>();
            Assert.True(scene.Resolve<IProbeService>().ProbeEnabled);

            var domain = new Vector3(1200, 3400, -2500);
            // The hovered point is the domain position converted to Unity space, so the probe
            // should read the same domain point back.
            var pointer = new Pointer { Target = target, Point = scene.Resolve<IScalingService>().ConvertToUnity(domain) };
            scene.Resolve<ISelectHoverService>().SetHoverObject(new HitEventData(null, target, pointer.Point, pointer));
            EngineLoop.Run(30);

            var units = scene.Resolve<IUnitSystemService>();
            var offset = scene.Resolve<IScalingService>().GetWorldOffset();
            var texts = probe.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToList();
            Assert.True(Tooltip().IsShowing);
            Assert.Equal("Top Reservoir", Tooltip().Text);
            // The displayed x and z are the domain values plus the world offset, formatted as
            // distances by the unit service.
            Assert.Contains(units.ToDisplayString(domain.x + offset.x, JewelPropertyTemplate.Distance.Name), texts);
            Assert.Contains(units.ToDisplayString(domain.z + offset.z, JewelPropertyTemplate.Distance.Name), texts);

            // The desktop ray's click and hold, timed by the rig's detector.
            scene.Resolve<IPointerService>().PointerDown(pointer);
            // Keeps the pointer down until the probe has been reparented, giving up after the
            // bound of 5, so PointerUp only comes once the hold has counted.
            ToolScene.Until(() => probe.transform.parent == collection.transform, 5);
            scene.Resolve<IPointerService>().PointerUp(pointer);
            Assert.Same(collection.transform, probe.transform.parent);
            Assert.True(GameObject.Find("Unpin").activeSelf);
        }

        [Fact]
        public void WithTheProbeOffHoveringShowsNothingAndTurningItOffHidesTheTooltip()
        {
            using var scene = new ToolScene();
            var target = scene.Item<HorizonViewModelConnection>(new Horizon(new ItemId("H1")) { Name = "Top Reservoir" }, scene.Collection(Vector3.one).transform).gameObject;
            var hover = scene.Resolve<ISelectHoverService>();
            var pointer = new Pointer { Target = target };

            hover.SetHoverObject(new HitEventData(null, target, Vector3.zero, pointer));
            Assert.False(Tooltip().IsShowing);

            ToolScene.Click<ProbeButton>();
            // Hovering another object first moves the hover off the horizon, so the next call
            // hovers it anew with the probe on.
            hover.SetHoverObject(new HitEventData(null, new GameObject("Elsewhere"), Vector3.zero, pointer));
            hover.SetHoverObject(new HitEventData(null, target, Vector3.zero, pointer));
            Assert.True(Tooltip().IsShowing);
            ToolScene.Click<ProbeButton>();
            Assert.False(scene.Resolve<IProbeService>().ProbeEnabled || Tooltip().IsShowing);
        }
    }
}
