/*
 * Exercises a 3D grid imported with facies classes. Its context menu's filter panel narrows the
 * full-volume mesh to the cells of the chosen classes, and its visibility toggle hides the full
 * volume. The inspector's K row shows a K slice and moves it between layers. Every test first goes
 * through LoadedGrid, which imports the grid and waits until its full-volume mesh has vertices, so
 * later checks read a built mesh. Cell counts are the distinct indexes of the full mesh result: 8
 * with every cell, 4 after keeping one of the two classes.
 */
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
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer.Inspector;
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
        /// <summary>
        /// Invokes the Button's onClick directly, bypassing pointer input, so the click's handlers
        /// run inside this call.
        /// </summary>
        static void Click(Component c) => c.GetComponent<Button>().onClick.Invoke();

        // Counts the times its object is shown: a slice update of the grid on another thread may hide the loading icon again at once.
        sealed class Shown : MonoBehaviour
        {
            /// <summary>
            /// Incremented on every OnEnable, so a show that a later hide undid at once still
            /// counts.
            /// </summary>
            public int Count;
            void OnEnable() => Count++;
        }

        // The grid imported with these classes: its view model, and its parts once its full volume has its mesh.
        static (Grid3DViewModel grid, Grid3DGameComponent parts) LoadedGrid(GeologyRoom room, params PropertyClassT[] classes)
        {
            // Import returns the created items; Single requires exactly one, and the cast throws
            // if its view model is not a Grid3DViewModel.
            var grid = (Grid3DViewModel)room.ViewModel.GetViewModel(room.Import(GeologyRoom.Folder("Grids", GeologyRoom.Grid("g-1", "Reservoir", classes))).Single());
            var parts = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(grid).GetComponent<Grid3DGameComponent>();
            // The ?. covers a mesh not yet assigned: a null vertexCount compares false, so the
            // wait goes on until the mesh exists and has vertices.
            Assert.True(GeologyRoom.Until(() => parts.FullVolume.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0));
            return (grid, parts);
        }

        [Fact]
        public void TheGridMenuFiltersTheCellsByAClassAndHidesASlice()
        {
            using var room = new GeologyRoom();
            var (grid, parts) = LoadedGrid(room, GeologyRoom.SandAndShale());
            // Taken before any filter, this is the unfiltered total later asserted as 8.
            var cells = grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count();

            var menu = room.SelectMenu<ContextMenuHead_Grid3D>(parts.FullVolume.GetComponent<Selectable>());
            Assert.Equal("Reservoir - FULL", menu.transform.Find("Name").GetComponent<TextMeshProUGUI>().text);
            // The facies has no time steps: the menu offers no time-step animation.
            Assert.False(menu.transform.Find("TimeStepAnimation").gameObject.activeSelf);
            var button = menu.GetComponentInChildren<Grid3DFilteringButton>();
            Assert.True(button.gameObject.activeSelf);
            Click(button);
            var panel = menu.transform.Find("FilterPanel");
            Assert.True(panel.gameObject.activeSelf);

            // Attached just before Apply, so the count covers only the loading icon shown for this
            // filter run.
            var shown = panel.Find("Loading").gameObject.AddComponent<Shown>();
            var row = panel.GetComponentInChildren<GridFilterPropertyItem>();
            Assert.Equal("Facies", row.transform.Find("Text").GetComponent<TextMeshProUGUI>().text);
            Click(row.transform.Find("Classes"));
            var classes = panel.Find("Classes").GetComponentsInChildren<GridFilterPropertyClassItem>();
            Assert.Equal(new[] { "Sand", "Shale" }, classes.Select(c => c.transform.Find("Text").GetComponent<TextMeshProUGUI>().text));
            Click(row.transform.Find("Filter"));
            // Toggles the first class; the stored filter afterwards is the class value 1 for the
            // Facies property.
            Click(classes[0].transform.Find("Toggle"));
            Click(panel.Find("Apply"));
            // Checked at once, before any waiting: Apply showed the loading icon exactly once.
            Assert.Equal(1, shown.Count);
            // The rebuild finishes after Apply returns, so the icon's hiding and the smaller cell
            // count are awaited together.
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf && grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count() == 4));
            Assert.Equal(new[] { 1 }, grid.Item.SelectedGridFilters["Facies"]);
            Assert.True(grid.GridFilter.IsGridFilterActive);
            Assert.True(button.ToggledIcon.activeSelf);
            // Half the cells remain: 8 distinct indexes before, 4 after keeping one of two
            // classes.
            Assert.Equal(8, cells);
            Assert.Equal(4, grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count());

            // The visibility toggle of the full volume hides it (the toggle reads "on" when hidden).
            var visibility = menu.GetComponentInChildren<Grid3DSliceVisibilityToggle>();
            // The toggle starts off while the full volume is shown.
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
            var (grid, parts) = LoadedGrid(room, GeologyRoom.SandAndShale());
            var menu = room.SelectMenu<ContextMenuHead_Grid3D>(parts.FullVolume.GetComponent<Selectable>());
            Click(menu.GetComponentInChildren<Grid3DFilteringButton>());
            var panel = menu.transform.Find("FilterPanel");
            var row = panel.GetComponentInChildren<GridFilterPropertyItem>();
            Click(row.transform.Find("Classes"));
            Click(row.transform.Find("Filter"));
            Click(panel.Find("Classes").GetComponentsInChildren<GridFilterPropertyClassItem>()[1].transform.Find("Toggle"));
            Click(panel.Find("Apply"));
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf));
            Assert.Equal(4, grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count());

            // Applying the unchanged selection is checked without waiting: the loading icon stays
            // inactive straight after the click.
            Click(panel.Find("Apply"));
            Assert.False(panel.Find("Loading").gameObject.activeSelf);

            // Enable is the filter's switch; turning it off brings all 8 cells back.
            Click(panel.Find("Enable"));
            Assert.True(GeologyRoom.Until(() => !panel.Find("Loading").gameObject.activeSelf && grid.Item.Mesh.FullMeshResult.Indexes.Distinct().Count() == 8));
            Assert.False(grid.GridFilter.IsGridFilterActive);
            // The second class was picked, so the kept filter value is 2.
            Assert.Equal(new[] { 2 }, grid.GridFilter.GridFilters["Facies"]);
            Assert.False(menu.GetComponentInChildren<Grid3DFilteringButton>().ToggledIcon.activeSelf);
        }

        // The grid clicked with the mouse opens its menu, whose visibility toggle hides the full volume (no longer drawn nor
        // hit by the ray); the inspector's K toggle shows the K slice, hidden until then, and hides it again.
        [Fact]
        public void TheGridsTogglesHideItsFullVolumeAndShowThenHideItsKSlice()
        {
            using var room = new GeologyRoom();
            var (grid, parts) = LoadedGrid(room, GeologyRoom.SandAndShale());
            // The mouse click waits for the world transition to finish, so it lands on a settled
            // scene.
            Assert.True(GeologyRoom.Until(() => !room.Resolve<Talneto.LanraTix.HEAD.WorldTransition.IWorldTransitionService>().IsTransitioning));
            Assert.False(parts.KSlice.activeSelf);
            // Aims the click at the centre of the full volume's render bounds.
            Tests.Headset.HeadsetTests.ClickAt(parts.FullVolume.GetComponent<MeshRenderer>().bounds.center);
            // Casts through every collider from HeadsetTests.Center and reports whether the full
            // volume is among the hits; once hidden it must not be.
            bool Hit() => Physics.RaycastAll(Camera.main.ScreenPointToRay(Tests.Headset.HeadsetTests.Center)).Any(h => h.collider.gameObject == parts.FullVolume);
            ContextMenuHead_Grid3D menu = null;
            // The assignment inside the lambda keeps the menu from the last poll; ContextRequester
            // stays null until the click selects the grid.
            Assert.True(GeologyRoom.Until(() => (menu = parts.FullVolume.GetComponent<Selectable>().ContextRequester?.ContextMenu as ContextMenuHead_Grid3D) != null));

            Click(menu.GetComponentInChildren<Grid3DSliceVisibilityToggle>());
            Assert.True(GeologyRoom.Until(() => !grid.ShowFull && !parts.FullVolume.activeInHierarchy));
            Assert.False(Hit());

            var toggle = GeologyRoom.OpenExplorer().Find("Inspector/GridK/Toggle");
            // Each click flips both ShowK and the slice object's activity; the second click shows
            // the toggle also hides it.
            Click(toggle);
            Assert.True(GeologyRoom.Until(() => grid.ShowK && parts.KSlice.activeInHierarchy));
            Click(toggle);
            Assert.True(GeologyRoom.Until(() => !grid.ShowK && !parts.KSlice.activeInHierarchy));
        }

        // The inspector's K row: its toggle shows the grid's K slice (a mesh of the layer's cells), its slider moves it from the middle layer (the lower) to the upper one.
        [Fact]
        public void TheInspectorsKRowShowsTheKSliceAndItsSliderMovesIt()
        {
            using var room = new GeologyRoom();
            // Only the first class from SandAndShale is passed here.
            var (grid, parts) = LoadedGrid(room, GeologyRoom.SandAndShale()[0]);
            var row = GeologyRoom.OpenExplorer().Find("Inspector/GridK");
            // Selecting the full volume's Selectable in the inspector is what makes the GridK row
            // active, so it must come before the assert.
            room.Resolve<IExplorerService>().SelectInInspector(new InspectorSelectable { Selectable = parts.FullVolume.GetComponent<Selectable>() });
            Assert.True(row.gameObject.activeSelf);
            var slider = row.Find("SliderRow/Slider").GetComponent<Slider>();
            Mesh Slice() => parts.KSlice.GetComponent<MeshFilter>().sharedMesh;

            Click(row.Find("Toggle"));
            // Showing K also clears ShowFull, so the slice replaces the full volume instead of
            // being drawn with it.
            Assert.True(GeologyRoom.Until(() => grid.ShowK && !grid.ShowFull && Slice()?.vertexCount > 0 && parts.KSlice.activeSelf));
            Assert.True(slider.transform.parent.gameObject.activeSelf);
            // Two K layers give the range 0 to 1, and the slice starts at value 1.
            Assert.Equal((0f, 1f, 1f), (slider.minValue, slider.maxValue, slider.value));
            // The distinct z values of the first slice identify its layer, for comparison after
            // the move.
            var lower = Slice().vertices.Select(v => v.z).Distinct().ToArray();

            slider.value = 0;
            // The slice counts as moved when K is 0 and the new mesh's distinct z values differ
            // from those recorded; the pattern also waits out a null or empty mesh during the
            // rebuild.
            Assert.True(GeologyRoom.Until(() => grid.K == 0 && Slice() is { vertexCount: > 0 } mesh && !mesh.vertices.Select(v => v.z).Distinct().SequenceEqual(lower)));
        }
    }
}
