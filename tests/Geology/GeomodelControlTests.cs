using System.Collections.Generic;
using Player;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.MenuPanels.GeoModelSettingsPanel;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class GeomodelControlTests
    {
        static T Ui<T>(GameObject parent, string name) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            return go.AddComponent<T>();
        }

        static Button Labelled(GameObject parent, string label)
        {
            var button = Ui<Button>(parent, label);
            Ui<TextMeshProUGUI>(button.gameObject, "Label").text = label;
            return button;
        }

        static ToggleButtonHelper Toggle(GameObject parent, string name) => Ui<Button>(parent, name).gameObject.AddComponent<ToggleButtonHelper>();

        [Fact]
        public void TheGeomodelPanelSetsVerticalExaggerationLocksFreesRotationAndResetsTheModel()
        {
            using var room = new GeologyRoom();
            room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var model = room.Projects.ProjectCollection.transform;
            var control = room.Resolve<IControl3DService>();

            // The geomodel settings panel as its prefab holds it, injected and woken as the room's factory does.
            var holder = new GameObject("Prefabs");
            holder.SetActive(false);
            var panel = new GameObject("GeoModelSettingsPanel");
            panel.transform.SetParent(holder.transform, false);
            var scale = panel.AddComponent<VerticalScaleSetting>();
            Scenes.Set(scale, "m_dropdown", Ui<TMP_Dropdown>(panel, "Dropdown"));
            Scenes.Set(scale, "m_valueText", Ui<TextMeshProUGUI>(panel, "Value").Also(t => t.text = "1"));
            Scenes.Set(scale, "m_valueCorrectionButtons", new List<Button> { Labelled(panel, "0.5"), Labelled(panel, "-0.5") });
            Scenes.Set(scale, "m_dropdownValues", new List<float> { 1, 2, 5 });
            Scenes.Set(scale, "m_resetButton", Ui<Button>(panel, "ResetScale"));
            var reset = panel.AddComponent<ResetGeomodelButtons>();
            Scenes.Set(reset, "m_resetLocation", Ui<Button>(panel, "ResetLocation"));
            Scenes.Set(reset, "m_resetRotation", Ui<Button>(panel, "ResetRotation"));
            Scenes.Set(reset, "m_resetScale", Ui<Button>(panel, "ResetModelScale"));
            Scenes.Set(Ui<LockModelButton>(panel, "Lock"), "m_toggleButtonHelper", Toggle(panel, "LockToggle"));
            Scenes.Set(Ui<FreeRotateButton>(panel, "FreeRotate"), "m_toggleButtonHelper", Toggle(panel, "FreeRotateToggle"));
            var ui = room.Resolve<Talneto.LanraTix.Platform.Unity.Factories.BZProjectFactory>().Create(panel);
            Transform Find(string name) => ui.transform.Find(name);

            // Vertical exaggeration 2 from the dropdown: the model's height doubles and it drops so the view stays put.
            var start = model.position;
            Find("Dropdown").GetComponent<TMP_Dropdown>().value = 1;
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 2));
            Assert.Equal(2f, control.GetGeomodelVerticalScale());
            Assert.Equal(start.y - (Camera.main.transform.position.y - start.y), model.position.y, 4);
            Find("0.5").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 2.5f));
            Assert.Equal("2.5", Find("Value").GetComponent<TextMeshProUGUI>().text);
            Find("ResetScale").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 1));

            // Lock the model, then move and turn it and reset its location and rotation from the panel.
            Find("LockToggle").GetComponent<Button>().onClick.Invoke();
            Assert.True(control.IsLocked);
            Assert.True(Find("LockToggle").GetComponent<ToggleButtonHelper>().IsToggledOn);
            var rotation = control.Allow3DRotation;
            Find("FreeRotateToggle").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(!rotation, control.Allow3DRotation);
            Assert.Equal(!rotation, Find("FreeRotateToggle").GetComponent<ToggleButtonHelper>().IsToggledOn);
            model.localPosition = new Vector3(3, 4, 5);
            model.localRotation = Quaternion.Euler(0, 90, 0);
            Find("ResetLocation").GetComponent<Button>().onClick.Invoke();
            Find("ResetRotation").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => model.localPosition == Vector3.zero && model.localRotation == Quaternion.identity));
        }
    }

    static class Extensions
    {
        public static T Also<T>(this T value, System.Action<T> action) { action(value); return value; }
    }
}
