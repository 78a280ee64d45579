/*
 * OpenXR hand provider that also rejects any input device lacking hand data, before the base class
 * applies its own device checks.
 */
using Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls;
using Talneto.LanraTixPlatform.Platform.Unity.Settings;
using UnityEngine.XR;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls {
    public class HoloLensAvatarHandTrackingProvider : OpenXRHandTrackingProvider {
        public HoloLensAvatarHandTrackingProvider(InputDeviceCharacteristics definingCharacteristic, AvatarHandTrackingOffsetSettings avatarHandTrackingOffsetSettings) :
            base(definingCharacteristic, avatarHandTrackingOffsetSettings) {
        }

        protected override bool IsInputDeviceValid(InputDevice inputDevice) {
            // Only whether the hand-data feature can be read matters here; its value is discarded.
            if (!inputDevice.TryGetFeatureValue(CommonUsages.handData, out _)) {
                return false;
            }

            return base.IsInputDeviceValid(inputDevice);
        }
    }
}
