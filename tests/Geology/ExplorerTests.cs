using System.Linq;
using Player;
using Talneto.LanraTix.Geology.Core.Objects;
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
        static T Ui<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        static ToggleButtonHelper Toggle(GameObject parent, string name)
        {
            var button = Ui<Button>(parent, name);
            return button.gameObject.AddComponent<ToggleButtonHelper>();
        }

        [Fact]
        public void TheHorizonsGroupListsItsItemsFiltersBySearchAndAnItemIsHiddenFromItsRow()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000), GeologyRoom.Horizon("h-base", "Base Reservoir", -1200)));
            var top = room.ViewModel.GetViewModel(items.OfType<Horizon>().Single(h => h.Name == "Top Reservoir"));
            var admin = room.ViewModel.AdminViewModelContainer.AdminViewModels.Single(a => a.Check(top));

            // The explorer's group panel and its row prefab, as the explorer prefab holds them.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var cell = Ui<ViewModelExplorerItem>(holder, "Row");
            Scenes.Set(cell, "m_adminName", Ui<TextMeshProUGUI>(cell.gameObject, "Name"));
            Scenes.Set(cell, "m_visibilityToggle", Toggle(cell.gameObject, "Visibility"));
            Scenes.Set(cell, "m_itemToggle", Toggle(cell.gameObject, "Item"));
            Scenes.Set(cell, "m_colorImage", Ui<Image>(cell.gameObject, "Color"));
            var panel = new GameObject("Explorer");
            var collection = room.Container.InstantiateComponent<ViewModelCollection>(new GameObject("Horizons"));
            collection.transform.SetParent(panel.transform, false);
            var scroller = Ui<GridUnlimitedScroller>(collection.gameObject, "Grid");
            Scenes.Set(collection, "m_gridUnlimitedScroller", scroller);
            Scenes.Set(collection, "m_cellPrefab", cell.gameObject);
            Scenes.Set(collection, "m_showAllButton", Ui<Button>(collection.gameObject, "ShowAll"));
            Scenes.Set(collection, "m_hideAllButton", Ui<Button>(collection.gameObject, "HideAll"));
            var input = Ui<TMP_InputField>(panel, "Search");
            input.gameObject.SetActive(false);
            var search = room.Container.InstantiateComponent<ExplorerSearchBar>(input.gameObject);
            Scenes.Set(search, "m_inputField", input);
            input.gameObject.SetActive(true);

            var explorer = room.Resolve<IExplorerService>();
            explorer.SelectInInspector(new InspectorAdminViewModelGroup { AdminViewModel = admin });
            collection.SetViewModel(admin);
            GeologyRoom.Until(() => collection.gameObject.activeSelf && Rows().Length == 2);
            string[] Rows() => scroller.GetComponentsInChildren<ViewModelExplorerItem>().Select(r => r.ViewModel.Name).OrderBy(n => n).ToArray();
            Assert.True(collection.gameObject.activeSelf);
            Assert.Equal(new[] { "Base Reservoir", "Top Reservoir" }, Rows());

            input.text = "top";
            GeologyRoom.Until(() => explorer.CurrentSearchQuery == "top" && Rows().Length == 1);
            Assert.Equal("top", explorer.CurrentSearchQuery);
            Assert.Equal(new[] { "Top Reservoir" }, Rows());

            var row = scroller.GetComponentInChildren<ViewModelExplorerItem>();
            row.transform.Find("Visibility").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !top.ActiveSelf));
            var horizon = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(top);
            Assert.True(GeologyRoom.Until(() => !horizon.activeSelf));

            input.text = "shale";
            GeologyRoom.Until(() => Rows().Length == 0 && !collection.gameObject.activeSelf);
            Assert.Empty(Rows());
            Assert.False(collection.gameObject.activeSelf);
        }
    }
}
