/*
 * Tests that drive the project explorer and an item's view model through a GeologyRoom, which
 * imports geology items into a loaded project. The explorer test clicks a group, types into the
 * search field and presses a row's visibility button. After each action it waits with
 * GeologyRoom.Until, because the UI and scene update over later frames. The second test sets the
 * unit system before import, then reads the target's information text.
 */
using System.Linq;
using Player;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnlimitedScrollUI;
using Xunit;

namespace Tests.Geology
{
    public class ExplorerTests
    {
        [Fact]
        public void TheHorizonsGroupListsItsItemsFiltersBySearchAndAnItemIsHiddenFromItsRow()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000), GeologyRoom.Horizon("h-base", "Base Reservoir", -1200)));
            var top = room.ViewModel.GetViewModel(items.OfType<Horizon>().Single(h => h.Name == "Top Reservoir"));
            // Single fails unless exactly one group view model accepts the top horizon through
            // Check.
            var admin = room.ViewModel.AdminViewModelContainer.AdminViewModels.Single(a => a.Check(top));

            // The user opens the explorer and picks the horizons' group: its list shows the two horizons.
            var panel = GeologyRoom.OpenExplorer();
            // Inactive children are included, since the group entries may not be active yet.
            var group = panel.GetComponentsInChildren<CollapsableAdmin>(true).Single(a => a.ViewModel == admin);
            group.transform.Find("Item").GetComponent<Button>().onClick.Invoke();
            var explorer = room.Resolve<IExplorerService>();
            // Only active rows are found, and they are sorted by name so the comparison does not
            // depend on list order.
            string[] Rows() => panel.GetComponentsInChildren<ViewModelExplorerItem>().Select(r => r.ViewModel.Name).OrderBy(n => n).ToArray();
            GeologyRoom.Until(() => Rows().Length == 2);
            Assert.Equal(new[] { "Base Reservoir", "Top Reservoir" }, Rows());
            // Taken while the list is showing, because the call without true would not find it
            // once it is hidden.
            var collection = panel.GetComponentsInChildren<ViewModelCollection>().Single();

            var input = panel.Find("Explorer/SearchInput").GetComponent<TMP_InputField>();
            input.text = "top";
            // Waits for both the service's query and the refreshed list, since the text reaches
            // them in later frames.
            GeologyRoom.Until(() => explorer.CurrentSearchQuery == "top" && Rows().Length == 1);
            Assert.Equal("top", explorer.CurrentSearchQuery);
            Assert.Equal(new[] { "Top Reservoir" }, Rows());

            var row = panel.GetComponentInChildren<ViewModelExplorerItem>();
            // The only row left is Top Reservoir, so its button hides that horizon.
            row.transform.Find("Visibility").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !top.ActiveSelf));
            var horizon = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(top);
            Assert.True(GeologyRoom.Until(() => !horizon.activeSelf));

            input.text = "shale";
            // No horizon matches, so the list empties and the whole collection is hidden.
            GeologyRoom.Until(() => Rows().Length == 0 && !collection.gameObject.activeSelf);
            Assert.Empty(Rows());
            Assert.False(collection.gameObject.activeSelf);
        }

        [Fact]
        public void AnIrregularTargetsPointCountIsShownAsACountInFieldUnits()
        {
            using var room = new GeologyRoom();
            // Set before the import, so the information text is built in Field units.
            room.Resolve<IUnitSystemService>().UnitSystemName = "Field";
            var shape = new ShapeT { Geometry = ShapeTypeUnion.FromIrregular(new IrregularT { Points = new() { new float2T(), new float2T { X = 100 }, new float2T { Y = 100 } } }) };
            var target = room.Import(GeologyRoom.Folder("Target", GeologyRoom.Entity("t-1", "Target", "geotarget"),
                GeologyRoom.Blob("extent", new Talneto.LanraTix.Data.Geometry.Unity.ExtentT { Center = new float3T(), Size = new float3T() }), GeologyRoom.Blob("target", new GeoTargetT { Location = new float3T(), Shape = shape })))[0];
            Assert.Contains("# Points = 3,", room.ViewModel.GetViewModel(target).Information);
        }
    }
}
