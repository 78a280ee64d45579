/*
 * Drives the geomodel settings panel of the opened explorer against one imported horizon. It
 * checks that the 3D control service and the project collection's transform respond together. The
 * dropdown and step button set vertical exaggeration and the reset button restores scale 1. The
 * lock and free-rotate toggles flip service flags and their own toggled state, and two reset
 * buttons return position and rotation to the origin. Each step's checks build on the state left
 * by the step before, so the order of clicks matters.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests.Geology
{
    public class GeomodelControlTests
    {
        [Fact]
        public void TheGeomodelPanelSetsVerticalExaggerationLocksFreesRotationAndResetsTheModel()
        {
            using var room = new GeologyRoom();
            room.Import(GeologyRoom.Folder("Horizons", GeologyRoom.Horizon("h-top", "Top Reservoir", -1000)));
            var model = room.Projects.ProjectCollection.transform;
            var control = room.Resolve<IControl3DService>();

            // The geomodel settings in the opened explorer panel.
            var ui = GeologyRoom.OpenExplorer().Find("GeoModelSettingsPanel");
            // The true argument includes inactive children, so controls hidden inside the panel
            // are still found; First throws if no child has the name.
            Transform Find(string name) => ui.GetComponentsInChildren<Transform>(true).First(t => t.name == name);

            // Vertical exaggeration 2 from the dropdown: the model's height doubles and it drops so the view stays put.
            var start = model.position;
            // Index 1 of the dropdown selects exaggeration 2, as the asserts that follow show.
            Find("Dropdown").GetComponent<TMP_Dropdown>().value = 1;
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 2));
            Assert.Equal(2f, control.GetGeomodelVerticalScale());
            // Worked: with the model at y 0 and the camera at y 10, the expected y is 0 - (10 - 0)
            // = -10, so the model moves down by the camera's height above it.
            Assert.Equal(start.y - (Camera.main.transform.position.y - start.y), model.position.y, 4);
            Find("0.5").GetComponent<Button>().onClick.Invoke();
            // The 0.5 button adds to the current value: 2 + 0.5 = 2.5, which the panel's Value
            // text then shows.
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 2.5f));
            Assert.Equal("2.5", Find("Value").GetComponent<TextMeshProUGUI>().text);
            Find("ResetScale").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => model.localScale.y == 1));

            // Lock the model, then move and turn it and reset its location and rotation from the panel.
            Find("LockToggle").GetComponent<Button>().onClick.Invoke();
            Assert.True(control.IsLocked);
            Assert.True(Find("LockToggle").GetComponent<ToggleButtonHelper>().IsToggledOn);
            // The starting state of free rotation is whatever the service holds, so it is recorded
            // and the click is expected to invert it.
            var rotation = control.Allow3DRotation;
            Find("FreeRotateToggle").GetComponent<Button>().onClick.Invoke();
            Assert.Equal(!rotation, control.Allow3DRotation);
            Assert.Equal(!rotation, Find("FreeRotateToggle").GetComponent<ToggleButtonHelper>().IsToggledOn);
            // Position and rotation are set straight on the transform, so only the two reset
            // buttons can bring them back to zero and identity.
            model.localPosition = new Vector3(3, 4, 5);
            model.localRotation = Quaternion.Euler(0, 90, 0);
            Find("ResetLocation").GetComponent<Button>().onClick.Invoke();
            Find("ResetRotation").GetComponent<Button>().onClick.Invoke();
            Assert.True(GeologyRoom.Until(() => model.localPosition == Vector3.zero && model.localRotation == Quaternion.identity));
        }
    }
}
