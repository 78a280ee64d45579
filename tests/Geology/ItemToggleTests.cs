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
        static GameObject Child(GameObject parent, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        // A context-menu toggle as the menu prefab holds one: a button, its icons and tooltip.
        static T Toggle<T>(GameObject menu, string name) where T : ContextMenuToggleBase<ContextMenuHead_GeoModelItem>
        {
            var go = Child(menu, name);
            go.AddComponent<Button>();
            go.AddComponent<ContextMenuButtonUI>();
            var toggle = go.AddComponent<T>();
            toggle.Tooltip = Child(go, "Tooltip").AddComponent<Tooltip>();
            Scenes.Set(toggle.Tooltip, "m_text", Child(go, "TooltipText").AddComponent<TextMeshProUGUI>());
            toggle.ToggledIndicator = Child(go, "Indicator");
            toggle.NotToggledIcon = Child(go, "Off");
            toggle.ToggledIcon = Child(go, "On");
            return toggle;
        }

        [Fact]
        public void TheItemMenuTogglesAHorizonsTransparencyAndMeshForTheRoom()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var horizon = (HorizonViewModel)room.ViewModel.GetViewModel(items[0]);
            var target = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(horizon).GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();

            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var prefab = Child(holder, "ContextMenuHead_GeoModelItem");
            var menuPrefab = prefab.AddComponent<ContextMenuHead_GeoModelItem>();
            Scenes.Set(menuPrefab, "m_selectionNameText", Child(prefab, "Name").AddComponent<TextMeshProUGUI>());
            Scenes.Set(menuPrefab, "m_auraMenuConnection", prefab.AddComponent<UIAuraMenuConnection>());
            Scenes.Set(menuPrefab, "m_canvasGroup", prefab.AddComponent<CanvasGroup>());
            Toggle<GeoModelItemTransparencyToggle>(prefab, "Transparency");
            Toggle<GeoModelItemMeshToggle>(prefab, "Mesh");
            var menu = room.Resolve<BZProjectFactory>().Create(prefab).GetComponent<ContextMenuHead_GeoModelItem>();
            menu.Initialize(target);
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
    }
}
