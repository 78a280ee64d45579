using System.Linq;
using Talneto.LanraTix.Geology.AR.Controls;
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
        }
    }
}
