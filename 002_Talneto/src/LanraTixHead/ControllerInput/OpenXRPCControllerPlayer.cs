/*
 * Extends OpenXRControllerPlayer with controller-stick player movement and look, using inherited
 * fields for the ray, the movement action, the manipulation state and the device settings. The
 * movement stick is shared: it steers a free object, but it moves the player once an object is
 * grabbed and player movement is allowed. LateUpdate runs the base logic first, then applies
 * translation and a pitch-clamped look rotation.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Talneto.LanraTixHead.ControllerInput
{
    public class OpenXRPCControllerPlayer : OpenXRControllerPlayer
    {
        [SerializeField] InputActionReference m_upDownMoveAction;
        [SerializeField] InputActionReference m_lookAction;

        protected override Vector2 GetObjectMovementVector()
        {
            // The movement stick goes to the object unless something is grabbed and player
            // movement is allowed, in which case the object gets zero and LateUpdate uses the
            // stick for the player instead.
            if (!IsGrabbed || !m_deviceSettingsService.Settings.AllowPlayerMovement.Value)
            {
                return m_movementActionReference.action.ReadValue<Vector2>();
            }
            return Vector2.zero;
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            // Reset the ray rotation to look forward
            m_xrRayInteractorCustom.transform.parent.rotation = Quaternion.identity;
        }

        protected override void LateUpdate()
        {
            base.LateUpdate();

            //Player movement control
            if (m_deviceSettingsService.Settings.AllowPlayerMovement.Value)
            {
                // The player moves in player mode, when nothing is active, or while grabbing; in
                // all other cases the stick is left to the object.
                if (m_currentManipulationMode == ManipulationMode.Player || m_activeInteractable == null || IsGrabbed)
                {
                    var inputVector = m_movementActionReference.action.ReadValue<Vector2>();
                    // Sensitivity is floored at 0.01 so that a zero setting cannot freeze
                    // movement.
                    var moveSpeedMultiplier = Mathf.Max(m_deviceSettingsService.Settings.PlayerMovementSensitivitySetting.Value, 0.01f);
                    var rotationSpeedMultiplier = Mathf.Max(m_deviceSettingsService.Settings.PlayerRotationSensitivitySetting.Value, 0.01f);

                    var movement = (Camera.main.transform.right * inputVector.x) + (Camera.main.transform.forward * inputVector.y);
                    transform.position += (movement + new Vector3(0, m_upDownMoveAction.action.ReadValue<float>(), 0)) * moveSpeedMultiplier;
                }
            }

            //Player looking control
            float lookSpeedMultiplier = 5;
            var lookVector = m_lookAction.action.ReadValue<Vector2>() * lookSpeedMultiplier;

            // Look input is scaled by 5 and then by the rotation sensitivity, floored at 0.25: a
            // stick value of (1, 0) with sensitivity 1 adds 5 degrees of yaw per frame.
            Vector3 newLookAngles = transform.localEulerAngles + new Vector3(-lookVector.y, lookVector.x, 0) * Mathf.Max(m_deviceSettingsService.Settings.PlayerRotationSensitivitySetting.Value, 0.25f);
            // Pitch above 200 is shifted by 360 so that looking up reads as negative before the
            // clamp to -70 to 70.
            if (newLookAngles.x > 200)
                newLookAngles = new Vector3(newLookAngles.x - 360, newLookAngles.y, newLookAngles.z);

            Vector2 middleClamp = new Vector2(-70, 70);

            transform.localEulerAngles = new Vector3(Mathf.Clamp(newLookAngles.x, middleClamp.x, middleClamp.y), newLookAngles.y, newLookAngles.z);
        }
    }
}
