/*
 * Covers one imported horizon's context menu and how it is reached. The transparency and mesh
 * toggles change the horizon view model, and their toggled icons follow. A mouse click on the
 * horizon's mesh selects it and opens that menu for the same view model. Both tests reach the
 * scene object from the view model through the game-object lookup.
 */
using System.Linq;
using Player;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Systems.ContextMenus;
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class ItemToggleTests
    {
        [Fact]
        public void TheItemMenuTogglesAHorizonsTransparencyAndMeshForTheRoom()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var horizon = (HorizonViewModel)room.ViewModel.GetViewModel(items[0]);
            var target = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(horizon).GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();

            // Opens the menu for this Selectable; Assert.Same ties it to the horizon's own view
            // model instance.
            var menu = room.SelectMenu<ContextMenuHead_GeoModelItem>(target);
            Assert.Same(horizon, menu.ViewModel);
            Assert.Equal("Horizon - Top Reservoir", menu.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);

            var transparency = menu.GetComponentInChildren<GeoModelItemTransparencyToggle>();
            Assert.False(transparency.ToggledIcon.activeSelf);
            transparency.GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => horizon.Transparent));
            // The view model and the icon are each awaited, since either may update only after the
            // click returns.
            Assert.True(GeologyRoom.Until(() => transparency.ToggledIcon.activeSelf));

            var mesh = menu.GetComponentInChildren<GeoModelItemMeshToggle>();
            // Wireframe is off before the click, so the wait after it shows the toggle turned it
            // on.
            Assert.False(horizon.MeshWireframe);
            mesh.GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => horizon.MeshWireframe));
            Assert.True(GeologyRoom.Until(() => mesh.ToggledIcon.activeSelf));
        }

        [Fact]
        public void ClickingAHorizonWithTheMouseWhereItsMeshIsSelectsItAndOpensItsMenu()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var horizon = room.ViewModel.GetViewModel(items[0]);
            var target = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(horizon).GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
            // The point on the mesh is found before the transition wait, and the click aims at it
            // once the transition is over.
            var point = Tests.Headset.HeadsetTests.OnMesh(target.gameObject);
            Assert.True(GeologyRoom.Until(() => !room.Resolve<Talneto.LanraTix.HEAD.WorldTransition.IWorldTransitionService>().IsTransitioning));

            // The user looks down at the middle of the horizon's first triangle and clicks it there.
            Tests.Headset.HeadsetTests.ClickAt(point);
            // The pattern both types the menu and compares its view model, so a menu of another
            // type or item keeps the wait going.
            Assert.True(GeologyRoom.Until(() => target.ContextRequester?.ContextMenu is ContextMenuHead_GeoModelItem menu && menu.ViewModel == horizon));
        }
    }
}
