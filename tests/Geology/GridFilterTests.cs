using System.Linq;
using Player;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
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
    public class GridFilterTests
    {
        static ToggleButtonHelper ToggleButton(GameObject parent, string name)
        {
            var go = Scenes.Child(parent, name);
            go.AddComponent<Button>();
            return go.AddComponent<ToggleButtonHelper>();
        }

        // The grid menu prefab: name, slice slider, the filter button with its panel (property and class rows, the
        // filter switch, apply button, loading icon) and the slice visibility toggle.
        static GameObject MenuPrefab()
        {
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var menu = Scenes.ContextMenu<ContextMenuHead_Grid3D>(holder, "ContextMenuHead_Grid3D");
            var prefab = menu.gameObject;
            menu.SliceSlider = Scenes.Child(prefab, "Slider").AddComponent<Grid3DSliceSlider>();
            Scenes.Set(menu.SliceSlider, "m_slider", menu.SliceSlider.gameObject.AddComponent<Slider>());

            var propertyRow = Scenes.Child(holder, "PropertyRow").AddComponent<GridFilterPropertyItem>();
            Scenes.Set(propertyRow, "m_divider", Scenes.Child(propertyRow.gameObject, "Divider"));
            Scenes.Set(propertyRow, "m_buttonText", Scenes.Child(propertyRow.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Scenes.Set(propertyRow, "m_propertyToggle", ToggleButton(propertyRow.gameObject, "Filter"));
            Scenes.Set(propertyRow, "m_propertySettingsToggle", ToggleButton(propertyRow.gameObject, "Classes"));
            Scenes.Set(propertyRow, "m_toggledImage", Scenes.Child(propertyRow.gameObject, "Image").AddComponent<Image>());
            var classRow = Scenes.Child(holder, "ClassRow").AddComponent<GridFilterPropertyClassItem>();
            Scenes.Set(classRow, "m_divider", Scenes.Child(classRow.gameObject, "Divider"));
            Scenes.Set(classRow, "m_buttonText", Scenes.Child(classRow.gameObject, "Text").AddComponent<TextMeshProUGUI>());
            Scenes.Set(classRow, "m_propertyToggle", ToggleButton(classRow.gameObject, "Toggle"));
            Scenes.Set(classRow, "m_colorIndicator", Scenes.Child(classRow.gameObject, "Color").AddComponent<Image>());
            Scenes.Set(classRow, "m_toggledImage", Scenes.Child(classRow.gameObject, "Image").AddComponent<Image>());

            var panel = Scenes.Child(prefab, "FilterPanel");
            var filters = panel.AddComponent<Grid3DFilteringMenu>();
            Scenes.Set(filters, "m_gridFilterPropertyItem", propertyRow);
            Scenes.Set(filters, "m_gridFilterPropertyClassItem", classRow);
            Scenes.Set(filters, "m_propertyList", Scenes.Child(panel, "Properties").transform);
            Scenes.Set(filters, "m_classesList", Scenes.Child(panel, "Classes").transform);
            Scenes.Set(filters, "m_divider", Scenes.Child(panel, "Divider"));
            Scenes.Set(filters, "m_enableFilterToggle", ToggleButton(panel, "Enable"));
            Scenes.Set(filters, "m_applyFilterBuytton", Scenes.Child(panel, "Apply").AddComponent<Button>());
            var loading = Scenes.Child(panel, "Loading");
            loading.SetActive(false);
            loading.AddComponent<Shown>();
            Scenes.Set(filters, "m_loadingIcon", loading);
            var button = Scenes.MenuToggle<ContextMenuHead_Grid3D, Grid3DFilteringButton>(prefab, "Filter");
            Scenes.Set(button, "m_filteringMenu", filters);
            Scenes.Set(button, "m_canvasGroup", panel.AddComponent<CanvasGroup>());
            Scenes.Set(button, "m_parent", button.gameObject);
            Scenes.MenuToggle<ContextMenuHead_Grid3D, Grid3DSliceVisibilityToggle>(prefab, "Visibility");
            return prefab;
        }

        static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

        // Counts the times its object is shown: a slice update of the grid on another thread may hide the loading icon again at once.
        sealed class Shown : MonoBehaviour
        {
            public int Count;
            void OnEnable() => Count++;
        }

        [Fact]
        public void TheGridMenuFiltersTheCellsByAClassAndHidesASlice()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Grids", GeologyRoom.Grid("g-1", "Reservoir",
                new PropertyClassT { Name = "Sand", Value = 1, Color = new ColorT { R = 1, A = 1 } },
                new PropertyClassT { Name = "Shale", Value = 2, Color = new ColorT { G = 1, A = 1 } })));
            var grid = (Grid3DViewModel)room.ViewModel.GetViewModel(items.Single());
            var parts = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(grid).GetComponent<Grid3DGameComponent>();
            Assert.True(GeologyRoom.Until(() => parts.FullVolume.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0));
            var cells = grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count();

            var menu = room.Resolve<BZProjectFactory>().Create(MenuPrefab()).GetComponent<ContextMenuHead_Grid3D>();
            menu.Initialize(parts.FullVolume.GetComponent<Selectable>());
            Assert.Equal("Reservoir - FULL", menu.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);
            var button = menu.GetComponentInChildren<Grid3DFilteringButton>();
            Assert.True(button.gameObject.activeSelf);
            Click(button);
            var panel = menu.transform.Find("FilterPanel");
            Assert.True(panel.gameObject.activeSelf);

            var row = panel.GetComponentInChildren<GridFilterPropertyItem>();
            Assert.Equal("Facies", row.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Click(row.transform.Find("Classes"));
            var classes = panel.Find("Classes").GetComponentsInChildren<GridFilterPropertyClassItem>();
            Assert.Equal(new[] { "Sand", "Shale" }, classes.Select(c => c.transform.Find("Text").GetComponent<TextMeshProUGUI>().text));
            Click(row.transform.Find("Filter"));
            Click(classes[0].transform.Find("Toggle"));
            Click(panel.Find("Apply"));
            Assert.Equal(1, panel.Find("Loading").GetComponent<Shown>().Count);
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf && grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count() == 4));
            Assert.Equal(new[] { 1 }, grid.Item.SelectedGridFilters["Facies"]);
            Assert.True(grid.GridFilter.IsGridFilterActive);
            Assert.True(button.ToggledIcon.activeSelf);
            Assert.Equal(8, cells);
            Assert.Equal(4, grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count());

            // The visibility toggle of the full volume hides it (the toggle reads "on" when hidden).
            var visibility = menu.GetComponentInChildren<Grid3DSliceVisibilityToggle>();
            Assert.False(visibility.ToggledIcon.activeSelf);
            Click(visibility);
            Assert.True(GeologyRoom.Until(() => !grid.ShowFull));
            Assert.True(GeologyRoom.Until(() => visibility.ToggledIcon.activeSelf));
        }

        // Applying the filter the grid already has reloads nothing; the switch turns the filter off, keeping its classes,
        // and every cell comes back.
        [Fact]
        public void TheSameFilterIsNotReappliedAndTheSwitchTurnsItOff()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Grids", GeologyRoom.Grid("g-1", "Reservoir",
                new PropertyClassT { Name = "Sand", Value = 1, Color = new ColorT { R = 1, A = 1 } },
                new PropertyClassT { Name = "Shale", Value = 2, Color = new ColorT { G = 1, A = 1 } })));
            var grid = (Grid3DViewModel)room.ViewModel.GetViewModel(items.Single());
            var parts = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(grid).GetComponent<Grid3DGameComponent>();
            Assert.True(GeologyRoom.Until(() => parts.FullVolume.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0));
            var menu = room.Resolve<BZProjectFactory>().Create(MenuPrefab()).GetComponent<ContextMenuHead_Grid3D>();
            menu.Initialize(parts.FullVolume.GetComponent<Selectable>());
            Click(menu.GetComponentInChildren<Grid3DFilteringButton>());
            var panel = menu.transform.Find("FilterPanel");
            var row = panel.GetComponentInChildren<GridFilterPropertyItem>();
            Click(row.transform.Find("Classes"));
            Click(row.transform.Find("Filter"));
            Click(panel.Find("Classes").GetComponentsInChildren<GridFilterPropertyClassItem>()[1].transform.Find("Toggle"));
            Click(panel.Find("Apply"));
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf));
            Assert.Equal(4, grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count());

            Click(panel.Find("Apply"));
            Assert.False(panel.Find("Loading").gameObject.activeSelf);

            Click(panel.Find("Enable"));
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf && grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count() == 8));
            Assert.False(grid.GridFilter.IsGridFilterActive);
            Assert.Equal(new[] { 2 }, grid.GridFilter.GridFilters["Facies"]);
            Assert.False(menu.GetComponentInChildren<Grid3DFilteringButton>().ToggledIcon.activeSelf);
        }
    }
}
