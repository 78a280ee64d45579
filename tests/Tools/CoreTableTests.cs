/*
 * Tests the well core table tool. The first two tests use a ToolScene's core table directly, for
 * filter handling and for the rotator. The rest use a GeologyRoom into which TableOfTwoCores
 * imports well W-1 and a core set of two cores. They open the table's filter panel with its
 * button, click filter toggles, and read the result from the table's active core objects and from
 * private labels through reflection. Filter changes reach the table over later frames, so most
 * checks wait with GeologyRoom.Until.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Talneto.LanraTix.Client.Data.Repository;
using CoreImageT = Talneto.LanraTix.Data.Domain.CoreImageT;
using CoreSetT = Talneto.LanraTix.Data.Domain.CoreSetT;
using CoreT = Talneto.LanraTix.Data.Domain.CoreT;
using Talneto.LanraTix.Data.Repository;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTixPlatform.Geology.MRTK.Toolbox.Tools.WellCoreTable;
using Talneto.LanraTixPlatform.Systems.CoreTable.Scripts;
using Tests.Geology;
using TMPro;
using Zenject;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.UIControls.Panels.HandMenu.New.Scripts;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Tools
{
    public class CoreTableTests
    {
        // The hand menu's core-table toggle, as the player builds it.
        static CoreTableToolToggle Toggle() => ToolScene.Find<CoreTableToolToggle>();

        /// <summary>
        /// Searches inactive children as well, so the helper is found even while the toggle is
        /// hidden.
        /// </summary>
        static ToggleButtonHelper Helper(CoreTableToolToggle toggle) => toggle.GetComponentInChildren<ToggleButtonHelper>(true);

        [Fact]
        public void AnEmptyFilterSelectionKeepsTheDepthFilterAndNoWellsGiveAnEmptyTable()
        {
            using var scene = new ToolScene();
            var table = scene.CoreTable();
            System.Collections.Generic.List<WellCoreTableFilter> told = null;
            // Keeps the last filter list the table announces.
            table.OnActiveFiltersChanged += filters => told = filters;

            // An empty filter selection and a null wellbore list are the edge cases under test.
            table.SetActiveTableFilters(new WellCoreTableFilter[0]);
            table.SetActiveWellBoreViewModels(null);
            EngineLoop.Run(5);
            // Even with nothing selected, the depth filter stays, both in the announced list and
            // in the table's own list.
            Assert.IsType<WellCoreDepthFilter>(Assert.Single(told));
            Assert.IsType<WellCoreDepthFilter>(Assert.Single(table.Table.activeFilters));
            Assert.Empty(table.Table.activeCoreObjects);
        }

        // The table's rotate button, clicked again while the table still swings to its first tilt: the table goes on to the
        // next tilt.
        [Fact]
        public void ASecondTurnDuringASwingTakesTheTableOnToTheNextTilt()
        {
            using var scene = new ToolScene();
            var rotator = scene.CoreTable().ToolObject.GetComponent<WellCoreTableRotator>();

            rotator.Rotate();
            EngineLoop.Run(10);
            // After 10 frames the tilt is strictly between 1 and 44 degrees, so the table is still
            // mid-swing when the second Rotate comes.
            Assert.InRange(rotator.transform.localEulerAngles.x, 1f, 44f);
            rotator.Rotate();
            // DeltaAngle compares across the 0/360 wrap; for example, 89.6 gives a difference of
            // 0.4 from 90, which passes.
            Assert.True(GeologyRoom.Until(() => Mathf.Abs(Mathf.DeltaAngle(rotator.transform.localEulerAngles.x, 90f)) < 1f));
        }

        /// <summary>
        /// The image bytes for the blob. The blob's hash is what ties each core image to it.
        /// </summary>
        static readonly byte[] Photo = System.Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8BQDwAEhQGAhKmMIQAAAABJRU5ErkJggg==");

        /// <summary>
        /// Also matches public fields, unlike the helper in the assistant tests.
        /// </summary>
        static T Field<T>(object owner, string name) => (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);

        // Well W-1 with a 360 core at 500 m (a flat and a 360 image on the table) and a UV core at 700 m in one core set; the
        // table open with the project (visible by default) and the menu's toggle showing it.
        static (WellCoreTableTool, CoreTableToolToggle) TableOfTwoCores(GeologyRoom room)
        {
            room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-1", "W-1", 1000)));
            var image = new RepositoryBlob("core.png", "image/png", Photo);
            // Each image spans 10 m from its start depth, so the 700 m image covers 700 to 710 m,
            // as the label in the first filter test expects. The image refers to the blob by the
            // blob's SHA-256 hash bytes.
            CoreImageT Image(string id, string type, double md) => new() { Id = id, Type = type, StartMd = md, EndMd = md + 10, Diameter = 0.1,
                Image = HashUnion.FromSha256Hash(new Sha256HashT { Data = image.Hash.Bytes.ToList() }) };
            // The core-set entity, the "cores" blob holding both cores, and the image folder are
            // imported together.
            room.Import(GeologyRoom.Folder("Cores", GeologyRoom.Entity("cs-1", "Cores", "core-set"),
                GeologyRoom.Blob("cores", new CoreSetT { Cores = new List<CoreT> {
                    new() { Name = "Core 1", Wellbore = "W-1", Images = new List<CoreImageT> { Image("ci-1", "360", 500) } },
                    new() { Name = "Core 2", Wellbore = "W-1", Images = new List<CoreImageT> { Image("ci-2", "UV", 700) } } } }),
                GeologyRoom.Folder("images", image)));
            var tool = room.Resolve<WellCoreTableTool>();
            var toggle = Toggle();
            // Waits until the toggle is on and the table is visible before returning.
            Assert.True(GeologyRoom.Until(() => Helper(toggle).IsToggledOn && tool.ToolObject.activeSelf));
            return (tool, toggle);
        }

        // The table's filter panel, opened by its filter button.
        static (UIWellCoreTable, CoreTableFilterPanel) OpenFilters(WellCoreTableTool tool)
        {
            UIWellCoreTable ui = null;
            // The assignment inside the lambda keeps the table UI once it exists.
            Assert.True(GeologyRoom.Until(() => (ui = tool.ToolObject.GetComponentInChildren<UIWellCoreTable>()) != null));
            EngineLoop.Run(2);
            // The private filter button is clicked, and the private panel field must then be
            // active.
            Field<ToggleButtonHelper>(ui, "m_filterPanelButton").GetComponent<Button>().onClick.Invoke();
            var panel = Field<CoreTableFilterPanel>(ui, "m_coreTableFilterManager");
            Assert.True(panel.gameObject.activeSelf);
            return (ui, panel);
        }

        static CoreTableFilterToggle[] Toggles(GridLayoutGroup container) => container.GetComponentsInChildren<CoreTableFilterToggle>();

        static string Label(CoreTableFilterToggle toggle) => Field<TMP_Text>(toggle, "m_label").text;

        static void Click(CoreTableFilterToggle toggle) => toggle.GetComponent<Button>().onClick.Invoke();

        /// <summary>
        /// One row per shown image, as the core name plus the image format, for example "Core 2
        /// Image2D".
        /// </summary>
        static string[] Rows(WellCoreTableTool tool) => tool.Table.activeCoreObjects.Select(c => $"{c.ItemBehaviour.Item.Core.Name} {c.ItemBehaviour.Item.Image.Format}").ToArray();

        [Fact]
        public void TheToggledTableShowsTheCoresOfTheWellSetAndTypeChosenInItsFilterPanel()
        {
            using var room = new GeologyRoom();
            var (tool, toggle) = TableOfTwoCores(room);
            var button = Helper(toggle).GetComponent<Button>();
            // Each click also sends the table's shown state as a command its handler applies again on the thread pool; the
            // user clicks again once it has (an earlier click's command landing after the next click hides the table again).
            button.onClick.Invoke();
            // Waits for the table to be hidden and also for the room to settle, so the first
            // click's command has landed before the second click.
            Assert.True(GeologyRoom.Until(() => !tool.ToolObject.activeSelf && !Helper(toggle).IsToggledOn) && GeologyRoom.Settled());
            button.onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => tool.ToolObject.activeSelf && Helper(toggle).IsToggledOn) && GeologyRoom.Settled());

            var (ui, panel) = OpenFilters(tool);
            // The single wellbore toggle counts both cores of W-1.
            Assert.Equal("W-1| 2 Cores", Label(Assert.Single(Toggles(panel.WellBoresContainer))));
            // Type labels hold the type before '|'; the types appear in the order 360, then UV.
            Assert.Equal(new[] { "360", "UV" }, Toggles(panel.TypesFilterContainer).Select(t => Label(t).Split('|')[0]));

            Click(Toggles(panel.WellBoresContainer)[0]);
            Click(Toggles(panel.CoreSetsContainer)[0]);
            // Index 1 selects the UV type.
            Click(Toggles(panel.TypesFilterContainer)[1]);
            Assert.True(GeologyRoom.Until(() => Field<TMP_Text>(ui, "m_activeWellBoresLabel").text == "MD Range: 700.00 m - 710.00 m | Number of Cores: 1"));
            // The UV core's image is shown as a flat Image2D row.
            Assert.Equal("Core 2 Image2D", Assert.Single(Rows(tool)));
            Assert.Equal("W-1 | Cores | UV", Field<TMP_Text>(ui, "m_activeSubTitleText").text);
        }

        [Fact]
        public void TheDepthFilterKeepsCoresInsideItsRangeAndAFilterMatchingNothingEmptiesTheTable()
        {
            using var room = new GeologyRoom();
            var (tool, _) = TableOfTwoCores(room);
            var (ui, panel) = OpenFilters(tool);
            Click(Toggles(panel.WellBoresContainer)[0]);
            Click(Toggles(panel.CoreSetsContainer)[0]);
            // Selecting every type gives three rows, because Core 1 has a flat and a 360 image and
            // Core 2 has one.
            foreach (var type in Toggles(panel.TypesFilterContainer)) Click(type);
            Assert.True(GeologyRoom.Until(() => Rows(tool).Length == 3));
            Assert.Equal(new[] { "Core 1 Image2D", "Core 1 Image360", "Core 2 Image2D" }, Rows(tool).OrderBy(r => r));

            var depth = panel.DepthFilterContainer.GetComponent<CoreTableFilterControl>();
            // Turns on the depth filter's setting before its range is edited.
            depth.SettingToggle.GetComponent<Button>().onClick.Invoke();
            var min = panel.DepthFilterContainer.GetComponent<ARPropertyRangeUIHandler>().BtnLabelMin;
            // Setting the text between Activate and Deactivate applies it as a finished edit. A
            // minimum of 600 drops Core 1 at 500 to 510 m and keeps Core 2 at 700 to 710 m.
            min.ActivateInputField();
            min.text = "600";
            min.DeactivateInputField();
            Assert.True(GeologyRoom.Until(() => Rows(tool).Length == 1));
            Assert.Equal("Core 2 Image2D", Rows(tool)[0]);

            // Clicking UV deselects it and leaves only 360, whose one core is already out of
            // range, so the table empties.
            Click(Toggles(panel.TypesFilterContainer).Single(t => Label(t).StartsWith("UV")));
            Assert.True(GeologyRoom.Until(() => Rows(tool).Length == 0 && Field<TMP_Text>(ui, "m_activeWellBoresLabel").text == "Nothing selected."));
            // The range span is the maximum minus the minimum: 15000 - 600 = 14400.
            Assert.Equal("W-1 | Cores | 360 | 600.00 m - 15000.00 m (14400.00 m)", Field<TMP_Text>(ui, "m_activeSubTitleText").text);
        }

        // A depth field cleared by the user shows the depth again.
        [Fact]
        public void AClearedDepthFieldShowsTheDepthAgain()
        {
            using var room = new GeologyRoom();
            var (tool, _) = TableOfTwoCores(room);
            var (_, panel) = OpenFilters(tool);
            panel.DepthFilterContainer.GetComponent<CoreTableFilterControl>().SettingToggle.GetComponent<Button>().onClick.Invoke();
            var min = panel.DepthFilterContainer.GetComponent<ARPropertyRangeUIHandler>().BtnLabelMin;
            // Stores the shown value before clearing, so the field can be checked for restoring
            // it.
            var shown = min.text;
            min.ActivateInputField();
            min.text = "";
            min.DeactivateInputField();
            Assert.Equal(shown, min.text);
        }
    }
}
