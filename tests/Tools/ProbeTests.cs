using System.Linq;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.HEAD.Systems.ControllerInput;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Systems.Probe;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static global::Player.Scenes;

namespace Tests.Tools
{
    public class ProbeTests
    {
        static TooltipWithInfoFields Tooltip(GameObject go)
        {
            var tooltip = go.AddComponent<TooltipWithInfoFields>();
            var panel = new GameObject("Panel");
            panel.transform.SetParent(go.transform);
            panel.SetActive(false);
            Set(tooltip, "m_panel", panel);
            Set(tooltip, "m_title", panel.AddComponent<TextMeshProUGUI>());
            Set(tooltip, "m_fieldsParent", panel.transform);
            Set(tooltip, "m_keyPrefab", new GameObject("Key").AddComponent<TextMeshProUGUI>());
            Set(tooltip, "m_valuePrefab", new GameObject("Value").AddComponent<TextMeshProUGUI>());
            return tooltip;
        }

        static (GameObject, TooltipWithInfoFields) Probe(ToolScene scene)
        {
            TooltipWithInfoFields tooltip = null;
            var probe = scene.Make("Probe", go =>
            {
                tooltip = Tooltip(go);
                Set(go.AddComponent<ProbeOnPointerPinnable>(), "m_tooltip", tooltip);
                Set(go.GetComponent<ProbeOnPointerPinnable>(), "unpinButton", new GameObject("Unpin").AddComponent<Button>());
                Set(go.GetComponent<ProbeOnPointerPinnable>(), "m_fixedScale", go.AddComponent<FixedScale>());
            });
            return (probe, tooltip);
        }

        [Fact]
        public void TheProbeShowsTheCoordinatesUnderThePointerAndPinsThem()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
            var target = scene.Item<HorizonViewModelConnection>(new Horizon(new ItemId("H1")) { Name = "Top Reservoir" }, collection.transform).gameObject;
            var (probe, tooltip) = Probe(scene);
            scene.HandMenuToggle<ProbeButton>().onClick.Invoke();
            Assert.True(scene.Resolve<IProbeService>().ProbeEnabled);

            var domain = new Vector3(1200, 3400, -2500);
            var pointer = new Pointer { Target = target, Point = scene.Resolve<IScalingService>().ConvertToUnity(domain) };
            scene.Resolve<ISelectHoverService>().SetHoverObject(new HitEventData(null, target, pointer.Point, pointer));
            EngineLoop.Run(30);

            var units = scene.Resolve<IUnitSystemService>();
            var offset = scene.Resolve<IScalingService>().GetWorldOffset();
            var texts = probe.GetComponentsInChildren<TMP_Text>().Select(t => t.text).ToList();
            Assert.True(tooltip.IsShowing);
            Assert.Equal("Top Reservoir", tooltip.Text);
            Assert.Contains(units.ToDisplayString(domain.x + offset.x, JewelPropertyTemplate.Distance.Name), texts);
            Assert.Contains(units.ToDisplayString(domain.z + offset.z, JewelPropertyTemplate.Distance.Name), texts);

            scene.Resolve<IControllerInputService>().ChangeClickAndHoldType(pointer, ClickAndHoldType.achieved);
            Assert.Same(collection.transform, probe.transform.parent);
            Assert.True(GameObject.Find("Unpin").activeSelf);
        }

        [Fact]
        public void WithTheProbeOffHoveringShowsNothingAndTurningItOffHidesTheTooltip()
        {
            using var scene = new ToolScene();
            var target = scene.Item<HorizonViewModelConnection>(new Horizon(new ItemId("H1")) { Name = "Top Reservoir" }, scene.Collection(Vector3.one).transform).gameObject;
            var (_, tooltip) = Probe(scene);
            var hover = scene.Resolve<ISelectHoverService>();
            var pointer = new Pointer { Target = target };

            hover.SetHoverObject(new HitEventData(null, target, Vector3.zero, pointer));
            Assert.False(tooltip.IsShowing);

            var button = scene.HandMenuToggle<ProbeButton>();
            button.onClick.Invoke();
            hover.SetHoverObject(new HitEventData(null, new GameObject("Elsewhere"), Vector3.zero, pointer));
            hover.SetHoverObject(new HitEventData(null, target, Vector3.zero, pointer));
            Assert.True(tooltip.IsShowing);
            button.onClick.Invoke();
            Assert.False(scene.Resolve<IProbeService>().ProbeEnabled || tooltip.IsShowing);
        }
    }
}
