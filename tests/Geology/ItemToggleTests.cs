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

            var menu = room.SelectMenu<ContextMenuHead_GeoModelItem>(target);
            Assert.Same(horizon, menu.ViewModel);
            Assert.Equal("Horizon - Top Reservoir", menu.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);

            var transparency = menu.GetComponentInChildren<GeoModelItemTransparencyToggle>();
            Assert.False(transparency.ToggledIcon.activeSelf);
            transparency.GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => horizon.Transparent));
            Assert.True(GeologyRoom.Until(() => transparency.ToggledIcon.activeSelf));

            var mesh = menu.GetComponentInChildren<GeoModelItemMeshToggle>();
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
            MeshCollider part = null;
            Assert.True(GeologyRoom.Until(() => (part = target.GetComponentsInChildren<MeshCollider>().FirstOrDefault(c => c.sharedMesh != null)) != null
                && !room.Resolve<Talneto.LanraTix.HEAD.WorldTransition.IWorldTransitionService>().IsTransitioning));

            // The user looks down at the middle of the horizon's first triangle and clicks it there.
            var (vertices, triangles) = (part.sharedMesh.vertices, part.sharedMesh.triangles);
            var point = part.transform.TransformPoint((vertices[triangles[0]] + vertices[triangles[1]] + vertices[triangles[2]]) / 3);
            var eye = point + new Vector3(0, 0.5f, -0.5f);
            Camera.main.transform.SetPositionAndRotation(eye, Quaternion.LookRotation(point - eye));
            var center = new Vector2(Screen.width / 2f, Screen.height / 2f);
            Tests.Headset.HeadsetTests.Mouse(center);
            Tests.Headset.HeadsetTests.Mouse(center, 1);
            Tests.Headset.HeadsetTests.Mouse(center);
            Assert.True(GeologyRoom.Until(() => target.ContextRequester?.ContextMenu is ContextMenuHead_GeoModelItem menu && menu.ViewModel == horizon));
        }
    }
}
