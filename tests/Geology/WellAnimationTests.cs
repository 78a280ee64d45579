/*
 * Loads one well of 1000 m and checks its drawn line, colour and name. It then drives the
 * animation controls in the well's context menu. The MD slider seeks the view model's animated
 * depth and the speed slider sets its speed. Play runs the drill bit down until the depth reaches
 * the bottom, where the animation stops and the bit hides. Each step is checked on both the view
 * model and the scene objects.
 */
using Player;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTix.Platform.Unity.UIControl.CanvasUtils;
using Talneto.LanraTixHead.Systems.ContextMenus;
using Talneto.LanraTixHead.Systems.UIAura.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class WellAnimationTests
    {
        [Fact]
        public void ALoadedWellShowsItsNameAndItsLineDownItsStationsInItsColour()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-a", "Well A", 1000)));
            var wellObject = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(room.ViewModel.GetViewModel(items[0]));
            var line = wellObject.GetComponent<Talneto.LanraTix.Geology.Unity.Viewer.Connections.WellBoreBehaviour>().lineRend;
            // Its stations every 100 m down to 1000 m, and the drilled depth's point at the bottom.
            Assert.True(GeologyRoom.Until(() => line.positionCount == 12));
            Assert.Equal(new Color(1, 0.5f, 0, 1), line.startColor);
            Assert.Equal("Well A", wellObject.transform.Find("Name").GetComponent<TextMeshPro>().text);
        }

        [Fact]
        public void TheControlBarPlaysTheDrillingDownTheWellAtTheChosenSpeedAndSeeksByMeasuredDepth()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-a", "Well A", 1000)));
            var well = (WellBoreViewModel)room.ViewModel.GetViewModel(items[0]);
            var wellObject = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(well);
            // Before any interaction the animated depth rests at the bottom, 1000, which is also
            // the MD slider's starting value.
            Assert.True(GeologyRoom.Until(() => well.AnimationMD == 1000));

            var menu = room.SelectMenu<ContextMenuHead_GeoModelItem>(wellObject.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            T Find<T>(string name) => menu.transform.Find("WellAnimation/" + name).GetComponent<T>();
            Assert.True(menu.transform.Find("WellAnimation").gameObject.activeSelf);
            // The MD slider spans the whole well, 0 to 1000 m.
            Assert.Equal((0f, 1000f, 1000f), (Find<Slider>("MD").minValue, Find<Slider>("MD").maxValue, Find<Slider>("MD").value));

            // Seek to 400 m, then play at speed 50: the bit drills on down the well, shown at the animated depth, and stops at
            // the bottom.
            Find<Slider>("MD").value = 400;
            Assert.True(GeologyRoom.Until(() => well.AnimationMD == 400));
            // StartsWith accepts any decimals or unit after 400.
            Assert.True(GeologyRoom.Until(() => Find<TextMeshProUGUI>("MDText").text.StartsWith("400")));
            Find<Slider>("Speed").value = 50;
            Assert.True(GeologyRoom.Until(() => well.AnimationSpeed == 50));
            Find<Button>("Play").onClick.Invoke();
            var bit = wellObject.transform.Find("DrillBit");
            // The open window between 400 and 1000 shows the bit moved on from the seek point
            // without yet reaching the bottom; a non-zero local position shows it was placed along
            // the well.
            Assert.True(GeologyRoom.Until(() => well.ShowAnimation && well.AnimationMD > 400 && well.AnimationMD < 1000 && bit.gameObject.activeSelf && bit.localPosition != Vector3.zero));
            // The Play button reads toggled on while the animation runs.
            Assert.True(GeologyRoom.Until(() => Find<ToggleButtonHelper>("Play").IsToggledOn));
            // At 1000 the animation ends by itself, with no second click: ShowAnimation turns
            // false and the bit hides.
            Assert.True(GeologyRoom.Until(() => !well.ShowAnimation && well.AnimationMD == 1000 && !bit.gameObject.activeSelf));
        }
    }
}
