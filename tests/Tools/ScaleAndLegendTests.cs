/*
 * Checks the scale bar and colour legend tools. The scale bar is read after a collection has been
 * scaled down a thousandfold. The legend is read after selecting horizons whose Depth property
 * spans 100 to 300, once as a continuous ramp and once with contour steps. It is then read in a
 * geology room, where the inspector switches it from a grid's discrete facies classes to a
 * horizon's continuous depth scale. Each test reads tick and label texts from the legend's
 * children and compares them with the unit service's own formatting.
 */
using System.Linq;
using Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using Talneto.LanraTixPlatform.Geology.Unity.Tools.ColorsetLegend;
using TMPro;
using UnityEngine;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector;
using Tests.Geology;
using Xunit;

namespace Tests.Tools
{
    public class ScaleAndLegendTests
    {
        /// <summary>
        /// Reads the text of a component's TMP_Text, so tick components can be mapped to their
        /// labels.
        /// </summary>
        static string Text(Component c) => c.GetComponent<TMP_Text>().text;

        [Fact]
        public void TheScaleBarShowsOneToTheRealWorldLengthOfAUnit()
        {
            using var scene = new ToolScene();
            // A scale of 0.001 makes one Unity unit stand for 1000 real-world units, which gives
            // the expected "1 : 1000" label.
            scene.Collection(Vector3.one * 0.001f);
            ToolScene.Click<ScaleToolButton>();
            EngineLoop.RunFrame();

            var bar = ToolScene.Find<ScaleTool>().ToolObject;
            var units = scene.Resolve<IUnitSystemService>();
            Assert.True(bar.activeSelf);
            Assert.Equal($"{units.ToDisplayString(1, "Depth")} : {units.ToDisplayString(1000, "Depth")}", bar.transform.Find("Scale").GetComponent<TMP_Text>().text);
            // Ticks sit at 0, 500 and 1000. Values below 100 get two decimals, so 0 shows two
            // decimals while 500 and 1000 show none.
            Assert.Equal(new[] { 0f, 500f, 1000f }.Select(v => units.ToDisplayString(v, "Depth", v < 100 ? 2 : 0)), bar.GetComponentsInChildren<ColorsetLegendTick>().Select(Text));
        }

        [Fact]
        public void TheLegendShowsTheRangeOfTheSelectedItemsProperty()
        {
            using var scene = new ToolScene();
            var collection = scene.Collection(Vector3.one);
            var horizon = new Horizon(new ItemId("H1")) { Name = "Top Reservoir" };
            // The three depths, 100, 250 and 300, give the range 100 to 300 that the legend's
            // ticks must span.
            horizon.AddProperty(new Property(new ItemId("H1/P"), new ValuesPropertyAccessor(new[] { 100f, 250f, 300f }), JewelPropertyTemplate.Depth) { Name = "Depth" });
            var connection = scene.Item<HorizonViewModelConnection>(horizon, collection.transform);
            connection.ViewModel.SetSelectedProperty("Depth");

            ToolScene.Click<LegendToolButton>();
            var legend = ToolScene.Find<ColorsetLegend>();
            Assert.True(scene.Resolve<ILegendService>().LegendVisible && legend.gameObject.activeSelf);

            scene.Resolve<ISelectHoverService>().SetSelection(connection.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            // Sixty frames give the legend time to follow the new selection before its texts are
            // read.
            EngineLoop.Run(60);

            var units = scene.Resolve<IUnitSystemService>();
            Assert.Equal("H1", scene.Resolve<ILegendService>().ItemViewModel);
            Assert.Equal("Depth", legend.transform.Find("PropertyName").GetComponent<TMP_Text>().text);
            // Ticks are listed top to bottom, so the first holds the maximum, 300, and the sixth
            // and last holds the minimum, 100.
            var values = legend.transform.Find("NonDiscreteLegend/Ticks").GetComponentsInChildren<ColorsetLegendTick>().Select(Text).ToList();
            Assert.Equal(6, values.Count);
            Assert.Equal(units.ToDisplayString(300f, "Depth"), values[0]);
            Assert.Equal(units.ToDisplayString(100f, "Depth"), values[5]);

            // A horizon whose depth shows two contour steps: three ticks, the middle one at the middle of the range.
            var stepped = new Horizon(new ItemId("H2")) { Name = "Base Reservoir" };
            stepped.AddProperty(new Property(new ItemId("H2/P"), new ValuesPropertyAccessor(new[] { 100f, 250f, 300f }), JewelPropertyTemplate.Depth) { Name = "Depth" });
            var steppedConnection = scene.Item<HorizonViewModelConnection>(stepped, collection.transform);
            steppedConnection.ViewModel.SetSelectedProperty("Depth");
            steppedConnection.ViewModel.GetSelectedProperty().Contours = true;
            // Two contour lines over 100 to 300 give three ticks: 300, the midpoint (300 + 100) /
            // 2 = 200, and 100.
            steppedConnection.ViewModel.GetSelectedProperty().NrOfContourLines = 2;
            scene.Resolve<ISelectHoverService>().SetSelection(steppedConnection.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            EngineLoop.Run(60);
            Assert.Equal(new[] { 300f, 200f, 100f }.Select(v => units.ToDisplayString(v, "Depth")),
                legend.transform.Find("NonDiscreteLegend/Ticks").GetComponentsInChildren<ColorsetLegendTick>().Select(Text));
        }

        [Fact]
        public void TheLegendTurnsFromTheGridsClassesToTheHorizonsDepthScale()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Horizon("h-1", "Top", -1000), GeologyRoom.Grid("g-1", "Reservoir", GeologyRoom.SandAndShale()));
            var horizon = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(room.ViewModel.GetViewModel(items.OfType<Horizon>().Single()));
            // The grid is addressed through its FullVolume object, which Show selects and clicks.
            var grid = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(room.ViewModel.GetViewModel(items.OfType<Grid3D>().Single())).GetComponent<Grid3DGameComponent>().FullVolume;
            ToolScene.Click<LegendToolButton>();
            var legend = ToolScene.Find<ColorsetLegend>();
            // The Inspector panel of the opened explorer holds the PropertyDropdown that Show
            // sets.
            var inspector = GeologyRoom.OpenExplorer().Find("Inspector");

            // The property chosen in the inspector for the item, then the item clicked.
            void Show(GameObject item, string property)
            {
                var selectable = item.GetComponent<Selectable>();
                room.Resolve<IExplorerService>().SelectInInspector(new InspectorSelectable { Selectable = selectable });
                var dropdown = inspector.Find("PropertyDropdown").GetComponent<TMP_Dropdown>();
                // The option is found by its text, so its position in the list does not matter.
                dropdown.value = dropdown.options.FindIndex(o => o.text == property);
                // Waits until the item's view model reports the chosen property, so the click
                // below shows the legend for that property and not the previous one.
                Assert.True(GeologyRoom.Until(() => selectable.TryGetViewModel(out IGameObjectViewModel vm) && ((IPropertyItemViewModel)vm).SelectedPropertyName == property));
                // The click carries the item's Selectable and position and no interactor.
                room.Resolve<ISelectHoverService>().UserClickedObject(new HitEventData(selectable, item, item.transform.position, null));
            }
            // The legend counts as shown once it is fully opaque, with the named part active and
            // the other part inactive; Until waits for all three to hold together.
            bool Shown(string part, string other) => GeologyRoom.Until(() => legend.GetComponent<CanvasGroup>().alpha == 1 && legend.transform.Find(part).gameObject.activeSelf && !legend.transform.Find(other).gameObject.activeSelf);

            Show(grid, "Facies");
            Assert.True(Shown("DiscreteLegend", "NonDiscreteLegend"));
            // The grid's facies classes appear as discrete entries, in this order.
            Assert.Equal(new[] { "SAND", "SHALE" }, legend.GetComponentsInChildren<DiscreteLegendEntry>().Select(e => e.transform.Find("Text").GetComponent<TMP_Text>().text));
            Show(horizon, "Depth");
            Assert.True(Shown("NonDiscreteLegend", "DiscreteLegend"));
            Assert.Equal("Depth", legend.transform.Find("PropertyName").GetComponent<TMP_Text>().text);
        }
    }
}
