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
        static T Ui<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        [Fact]
        public void TheControlBarPlaysTheDrillingDownTheWellAtTheChosenSpeedAndSeeksByMeasuredDepth()
        {
            using var room = new GeologyRoom();
            var items = room.Import(GeologyRoom.Folder("Wells", GeologyRoom.Well("w-a", "Well A", 1000)));
            var well = (WellBoreViewModel)room.ViewModel.GetViewModel(items[0]);
            var wellObject = room.Projects.GameObjectLookUp.GetGameObjectWithViewModel(well);
            Assert.True(GeologyRoom.Until(() => well.AnimationMD == 1000));

            // The item menu with its well animation bar, as the menu prefab holds them.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var menuPrefab = Scenes.ContextMenu<ContextMenuHead_GeoModelItem>(holder, "ContextMenuHead_GeoModelItem");
            var prefab = menuPrefab.gameObject;
            var bar = Ui<WellAnimationControlBar>(prefab, "WellAnimation");
            Scenes.Set(bar, "m_contextMenu", menuPrefab);
            Scenes.Set(bar, "m_playButton", Ui<Button>(prefab, "Play").gameObject.AddComponent<ToggleButtonHelper>());
            Scenes.Set(bar, "m_clippingSphereButton", Ui<Button>(prefab, "ClippingSphere").gameObject.AddComponent<ToggleButtonHelper>());
            var md = Ui<Slider>(prefab, "MD");
            md.gameObject.AddComponent<CanvasSliderHelper>();
            Scenes.Set(bar, "m_playbackSlider", md);
            Scenes.Set(bar, "m_speedSlider", Ui<Slider>(prefab, "Speed"));
            Scenes.Set(bar, "m_nameTransform", Ui<RectTransform>(prefab, "NameTransform"));
            Scenes.Set(bar, "m_sliderValueText", Ui<TextMeshProUGUI>(prefab, "MDText"));
            var menu = room.Resolve<BZProjectFactory>().Create(prefab).GetComponent<ContextMenuHead_GeoModelItem>();
            T Find<T>(string name) => menu.transform.Find(name).GetComponent<T>();

            menu.Initialize(wellObject.GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>());
            Assert.True(menu.transform.Find("WellAnimation").gameObject.activeSelf);
            Assert.Equal((0f, 1000f, 1000f), (Find<Slider>("MD").minValue, Find<Slider>("MD").maxValue, Find<Slider>("MD").value));

            // Seek to 400 m, then play at speed 50: the bit drills on down the well, shown at the animated depth, and stops at
            // the bottom.
            Find<Slider>("MD").value = 400;
            Assert.True(GeologyRoom.Until(() => well.AnimationMD == 400));
            Assert.True(GeologyRoom.Until(() => Find<TextMeshProUGUI>("MDText").text.StartsWith("400")));
            Find<Slider>("Speed").value = 50;
            Assert.True(GeologyRoom.Until(() => well.AnimationSpeed == 50));
            Find<Button>("Play").onClick.Invoke();
            var bit = wellObject.transform.Find("DrillBit");
            Assert.True(GeologyRoom.Until(() => well.ShowAnimation && well.AnimationMD > 400 && well.AnimationMD < 1000 && bit.gameObject.activeSelf && bit.localPosition != Vector3.zero));
            Assert.True(GeologyRoom.Until(() => Find<ToggleButtonHelper>("Play").IsToggledOn));
            Assert.True(GeologyRoom.Until(() => !well.ShowAnimation && well.AnimationMD == 1000 && !bit.gameObject.activeSelf));
        }
    }
}
