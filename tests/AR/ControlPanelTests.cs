using System.Linq;
using Talneto.LanraTix.Geology.AR.Controls;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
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
    }
}
