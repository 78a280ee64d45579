using System.Linq;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTixPlatform.Systems.InputSystem.CustomDropdown;
using Talneto.LanraTixPlatform.Systems.ProjectExplorer;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class WellLogTests
    {
        [Fact]
        public void AWellsLogShowsInTheLogSetsGroupItsSetsColourSetIsChosenInTheInspectorAndTheWellMenuTogglesItsLogs()
        {
            using var room = new GeologyRoom();
            // A well with a gamma-ray log, a value every 100 m down the well.
            var gr = GeologyRoom.Folder("GR", GeologyRoom.Entity("l-gr", "GR", "log"), GeologyRoom.Blob("values", new[] { 20f, 80f, 140f, 60f, 30f, 90f, 120f, 40f, 70f, 100f, 50f }),
                GeologyRoom.Blob("index", new LogIndexT { Index = LogIndexTypeUnion.FromStepSize(new StepSizeT { Start = 0, End = 1000, Step = 100 }) }),
                GeologyRoom.Blob("statistics", new PropertyStatisticsT { Min = 20, Max = 140 }));
            var well = (WellBoreViewModel)room.ViewModel.GetViewModel(room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-a", "Well A", 1000, gr)))[0]);
            var log = Assert.Single(well.Logs);
            var logSet = log.LogSetViewModel;
            Assert.NotNull(logSet);
            // The log drawn along the well, a cone in its colour set.
            var drawn = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(log);
            Assert.True(GeologyRoom.Until(() => drawn.GetComponent<MeshFilter>().sharedMesh?.vertexCount > 0));

            // The explorer's Log Sets group lists the set; its row's button shows it in the inspector.
            var panel = GeologyRoom.OpenExplorer();
            var group = panel.GetComponentsInChildren<CollapsableAdmin>(true).Single(a => a.ViewModel.Name == "Log Sets");
            group.transform.Find("Item").GetComponent<Button>().onClick.Invoke();
            ViewModelExplorerItem row = null;
            Assert.True(GeologyRoom.Until(() => (row = panel.GetComponentsInChildren<ViewModelExplorerItem>().SingleOrDefault(r => r.ViewModel == logSet)) != null));
            var colorSet = panel.Find("Inspector/SetsColorSet");
            Assert.False(colorSet.gameObject.activeInHierarchy);
            row.transform.Find("Item").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => colorSet.gameObject.activeInHierarchy));

            // The set's display range: a minimum that is not a number shows the current one again and keeps the range; a number sets it.
            var min = panel.Find("Inspector/SetsDisplayRange/MinInput").GetComponent<TMP_InputField>();
            var (shown, range) = (min.text, logSet.DisplayRange);
            min.text = "abc";
            min.onSubmit.Invoke("abc");
            Assert.Equal((shown, range), (min.text, logSet.DisplayRange));
            min.onSubmit.Invoke("30");
            Assert.True(GeologyRoom.Until(() => logSet.DisplayRange == new Vector2((float)room.Resolve<Talneto.LanraTix.Platform.Unity.Services.Interfaces.IUnitSystemService>().ToSIValue(30, logSet.Item.PropertyTemplate.Name, null), range.y)));

            // Its button opens the colour-set dropdown; the user picks the rainbow, which the set passes to its log, drawn in it.
            colorSet.Find("ColorSetButton").GetComponent<Button>().onClick.Invoke();
            var options = Object.FindObjectsOfType<Transform>(true).First(t => t.name == "DropdownInputPanel").Find("Options").GetComponentsInChildren<CustomDropdownButton>();
            options.First(o => o.GetComponentInChildren<TMP_Text>().text == "(P) Rainbow").transform.Find("Toggle").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => logSet.ColorSet == "(P) Rainbow" && log.ColorSet == "(P) Rainbow"));
            var rainbow = room.Resolve<IColorSetService>().GetTextureFromColorSet("(P) Rainbow");
            var block = new MaterialPropertyBlock();
            Assert.True(GeologyRoom.Until(() => { drawn.GetComponent<Renderer>().GetPropertyBlock(block); return block.GetTexture("_MainTex") == rainbow; }));

            // The well's menu holds its logs toggle: it hides the log sets, and the log with them.
            var wellObject = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(well);
            var menu = room.SelectMenu<ContextMenuHead_GeoModelItem>(wellObject.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            var logs = menu.GetComponentInChildren<GeoModelWellBoreLogToggle>();
            Assert.True(logs.gameObject.activeInHierarchy);
            Assert.True(log.ActiveSelf);
            logs.GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => !logSet.GetAdminViewModel().ActiveSelf && !log.ActiveSelf));
        }
    }
}
