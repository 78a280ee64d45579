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
        static T Widget<T>(GameObject panel, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(panel.transform, false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void TheInspectorShowsTheDepthPropertyWithAColourSetContoursAndContourSteps()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var horizon = (HorizonViewModel)room.ViewModel.GetViewModel(items[0]);
            var surface = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(horizon);

            // The inspector's property widgets as its prefab holds them.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var panel = new GameObject("Inspector");
            panel.transform.SetParent(holder.transform, false);
            Scenes.Set(Widget<InspectorProperty>(panel, "Property"), "m_dropdown", Widget<TMP_Dropdown>(panel, "PropertyDropdown"));
            Scenes.Set(Widget<InspectorColorSet>(panel, "ColorSet"), "m_colorSetImage", Widget<Image>(panel, "ColorSetImage"));
            var contours = Widget<InspectorPropertyToggle>(panel, "Contours");
            Scenes.Set(contours, "m_propertyName", "Contours");
            Scenes.Set(contours, "m_toggleButtonHelper", Widget<Button>(panel, "ContoursToggle").gameObject.AddComponent<ToggleButtonHelper>());
            Scenes.Set(Widget<InspectorContouringSteps>(panel, "Steps"), "m_tmpInputField", Widget<TMP_InputField>(panel, "StepsInput"));
            var inspector = room.Resolve<BZProjectFactory>().Create(panel).transform;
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
