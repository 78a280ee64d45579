using System.Reflection;
using System.Linq;
using Player;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class DisplayPropertiesTests
    {
        [Fact]
        public void TheInspectorShowsTheDepthPropertyWithAColourSetContoursAndContourSteps()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var horizon = (HorizonViewModel)room.ViewModel.GetViewModel(items[0]);
            var surface = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(horizon);

            // The explorer opened, its inspector shows the horizon selected in it.
            var inspector = GeologyRoom.OpenExplorer().Find("Inspector");
            T Find<T>(string name) => inspector.Find(name).GetComponent<T>();

            room.Resolve<IExplorerService>().SelectInInspector(new InspectorSelectable { Selectable = surface.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>() });
            var dropdown = Find<TMP_Dropdown>("PropertyDropdown");
            Assert.Contains("Depth", dropdown.options.Select(o => o.text));
            dropdown.value = dropdown.options.FindIndex(o => o.text == "Depth");
            Assert.True(GeologyRoom.Until(() => horizon.SelectedPropertyName == "Depth"));
            var depth = horizon.GetSelectedProperty();

            // The widgets take the selected property when its change comes back to the main thread.
            var colorSet = Find<InspectorColorSet>("ColorSet");
            Assert.True(GeologyRoom.Until(() => typeof(InspectorColorSet).GetProperty("CurrentPropertyViewModel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(colorSet) != null));
            colorSet.SetValue("(P) Rainbow");
            Assert.True(GeologyRoom.Until(() => depth.ColorSet == "(P) Rainbow"));
            var rainbow = room.Resolve<IColorSetService>().GetTextureFromColorSet("(P) Rainbow");
            Assert.True(GeologyRoom.Until(() => Find<Image>("ColorSetImage").sprite?.texture == rainbow));
            Assert.Equal(Color.blue, rainbow.GetPixel(0, 0));
            Assert.Equal(Color.red, rainbow.GetPixel(rainbow.width - 1, 0));

            Find<Button>("ContoursToggle").onClick.Invoke();
            var block = new MaterialPropertyBlock();
            float Lines() { surface.GetComponent<Renderer>().GetPropertyBlock(block); return block.GetFloat("_ContourLines"); }
            Assert.True(GeologyRoom.Until(() => depth.Contours && Lines() > 0));
            Find<TMP_InputField>("StepsInput").onSubmit.Invoke("25");
            Assert.True(GeologyRoom.Until(() => depth.NrOfContourLines == 25));
            Assert.True(GeologyRoom.Until(() => Find<TMP_InputField>("StepsInput").text == "25"));
            Assert.True(GeologyRoom.Until(() => Lines() == 25));
        }
    }
}
