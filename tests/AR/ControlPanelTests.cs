using System.Linq;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Geology.MRTK;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.ClippingTool;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Tests.AR.ARApp;

namespace Tests.AR
{
    public class ControlPanelTests
    {
        [Fact]
        public void EachBarButtonOpensItsPanelAloneAndTheProfilePanelShowsTheAccount()
        {
            using var app = new ARApp();
            app.OpenInViewer("Outcrop");
            var bar = Find<ARControlPanel>();
            // The view controls panel needs the placed, loaded project (ViewControlsTests).
            foreach (var i in new[] { 0, 2, 3, 4, 5 })
            {
                bar.PanelButtons[i].onClick.Invoke();
                Assert.Equal(new[] { bar.Panels[i].name }, bar.Panels.Where(p => p.gameObject.activeSelf).Select(p => p.name));
            }
            Assert.Equal(User, Find<ARProfilePanel>().EmailText.GetComponent<Text>().text);
            bar.PanelButtons[bar.Panels.Count - 1].onClick.Invoke();
            Assert.DoesNotContain(bar.Panels, p => p.gameObject.activeSelf);

            // The collaboration panel's toggles flip the session's settings.
            bar.PanelButtons[4].onClick.Invoke();
            var panel = Find<ARCollaborationPanel>();
            var collaboration = ServiceContainer.Instance.GetService<ICollaborationService>();
            bool[] Settings() => new[] { collaboration.VoiceEnabled, collaboration.LaserEnabled, collaboration.BodyEnabled, collaboration.FacesEnabled, collaboration.NamesEnabled };
            var before = Settings();
            foreach (var toggle in new[] { panel.VoiceToggle, panel.LaserToggle, panel.BodyToggle, panel.HeadToggle, panel.NamesToggle })
                toggle.GetComponent<Toggle>().isOn = !toggle.GetComponent<Toggle>().isOn;
            Assert.Equal(before.Select(on => !on), Settings());
        }

        [Fact]
        public void TheToolsPanelsTogglesMeasureOnTheModelShowTheLegendAndClipIt()
        {
            using var app = new ARApp();
            var (_, _, horizon) = ViewControlsTests.ViewerWithHorizon(app);
            var bar = Find<ARControlPanel>();
            bar.PanelButtons[bar.Panels.FindIndex(p => p is ARToolsPanel)].onClick.Invoke();
            var tools = Find<ARToolsPanel>();

            // Two taps on the horizon measure between them.
            tools.MeasurementToggle.isOn = true;
            var measure = Find<MeasurementTool>();
            foreach (var at in new[] { Vector3.zero, new Vector3(0.3f, 0, 0.4f) })
            {
                EngineLoop.Run(40);
                ServiceContainer.Instance.GetService<ISelectHoverService>().UserClickedObject(new HitEventData(null, horizon, horizon.transform.TransformPoint(at), null));
            }
            Until(() => measure.StartPointSet && measure.EndPointSet && measure.DistanceCanvas.activeSelf, "a measured distance");

            tools.LegendToggle.isOn = true;
            Until(() => Find<ColorsetLegend>().gameObject.activeSelf, "the legend");

            tools.ClippingShapeDropdown.value = tools.ClippingShapeDropdown.options.FindIndex(o => o.text == "Cube");
            tools.ClippingSideToggle.isOn = true;
            var clipping = ServiceContainer.Instance.GetService<IClippingToolService>();
            Until(() => Find<ClippingToolHelper>().GetComponentInChildren<ClippingBox>(true).gameObject.activeSelf && clipping.ClippingSide, "the clipping box");
        }
    }
}
