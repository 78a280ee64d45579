/*
 * Drives a desktop-style player rig from mouse and keyboard actions, with settings and menu state
 * injected through Zenject. Update moves the rig when settings allow it, and forwards button,
 * scroll and delta state to the grabbed interactable. Event handlers aim the ray whenever the
 * mouse position changes, and they attach look to mouse delta only while the player-movement
 * button is held. StartSelection and EndSelection share a held-input counter so a grab begins on
 * the first press and ends once every press is released. Grab sensitivities come from the device
 * settings.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.XR;
using Zenject;

namespace Talneto.LanraTixHead.ControllerInput
{
    public class OpenXRPlayer : MonoBehaviour
    {
        [SerializeField] private XRRayInteractorCustom m_xrRayInteractorCustom;
        [SerializeField] private InputActionReference m_objectMovementButtonReference;
        [SerializeField] private InputActionReference m_playerMovementButtonReference;
        [SerializeField] private InputActionReference m_leftMouseButtonReference;
        [SerializeField] private InputActionReference m_rightMouseButtonReference;
        [SerializeField] private InputActionReference m_scrollWheelReference;
        [SerializeField] private InputActionReference m_upDownMoveReference;
        [SerializeField] private InputActionReference m_wasdReference;
        /// <summary>
        /// Read in two places: by the look handler, while subscribed, and once per frame as the
        /// drag delta passed to the interactable.
        /// </summary>
        [SerializeField] private InputActionReference m_mouseDeltaPositionReference;
        [SerializeField] private InputActionReference m_mousePositionReference;
        [SerializeField] private InputActionReference m_zoomButtonReference;

        [SerializeField]
        private float m_zoomDistanceFromCamera = 1f;

        private PCGrabInteractableCustom m_activeInteractable;

        private IDeviceSettingsService m_deviceSettingsService;
        private IMenusActiveService m_menusActiveService;
        private Camera m_mainCamera;
        /// <summary>
        /// Count of selection inputs currently held; only the rise from zero to one raycasts and
        /// grabs, and only the return to zero releases.
        /// </summary>
        private int m_selectionCount;
        /// <summary>
        /// Set on focus loss so that the click which refocuses the window is swallowed instead of
        /// grabbing.
        /// </summary>
        private bool m_blockInteractionOnFocusRegained;

        public LanraTixHandedness LanraTixHandedness => LanraTixHandedness.Middle;

        [Inject]
        private void Construct(IDeviceSettingsService deviceSettingsService, IMenusActiveService menusActiveService)
        {
            m_deviceSettingsService = deviceSettingsService;
            m_menusActiveService = menusActiveService;
        }

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
            {
                m_blockInteractionOnFocusRegained = true;
            }
        }

        private void Awake()
        {
            m_mainCamera = Camera.main;
        }

        private void OnEnable()
        {
            m_playerMovementButtonReference.action.started += OnPlayerMovementStarted;
            m_playerMovementButtonReference.action.canceled += OnPlayerMovementEnded;

            //Starts Mouse Positon handling
            m_mousePositionReference.action.performed += OnMouseMoved;
            //--------------------------End of Mouse Position Handling

            m_leftMouseButtonReference.action.started += StartSelection;
            m_leftMouseButtonReference.action.canceled += EndSelection;
            m_rightMouseButtonReference.action.started += StartSelection;
            m_rightMouseButtonReference.action.canceled += EndSelection;

            m_zoomButtonReference.action.performed += ZoomToObject;
        }

        private void Update()
        {
            // Polled every frame; it gates the scroll-to-forward conversion and stops scroll from
            // acting as a primary press.
            var isPlayerRotationActive = m_playerMovementButtonReference.action.ReadValue<float>() > 0f;

            if (m_deviceSettingsService.Settings.AllowPlayerMovement.Value)
            {
                var inputVector = m_wasdReference.action.ReadValue<Vector2>();

                var rotationSpeedMultiplier = 0.1f;
                var moveSpeedMultiplier = Mathf.Max(m_deviceSettingsService.Settings.PlayerMovementSensitivitySetting.Value, 0.01f);
                // With the rotation button held, scroll is added to forward input scaled by
                // sensitivity and 0.1, then scaled by sensitivity again below; with sensitivity 2
                // and a scroll reading of 1, input y rises by 0.2 and the step is 0.4 units along
                // camera forward.
                inputVector += new Vector2(0, isPlayerRotationActive ? m_scrollWheelReference.action.ReadValue<float>() * moveSpeedMultiplier * rotationSpeedMultiplier : 0f);

                var movement = (Camera.main.transform.right * inputVector.x) + (Camera.main.transform.forward * inputVector.y);
                // Vertical input is added in world up after the camera-relative sum, so up and
                // down ignore camera pitch.
                transform.position += (movement + new Vector3(0, m_upDownMoveReference.action.ReadValue<float>(), 0)) * moveSpeedMultiplier;
            }

            var currentMousePosition = m_mousePositionReference.action.ReadValue<Vector2>();

            var scrollValue = m_scrollWheelReference.action.ReadValue<float>();
            // Scroll has no started event, so it is fed in as a synthetic press and released at
            // the end of this frame; a scroll during a held button only nudges the counter up and
            // back down.
            if (scrollValue != 0f)
            {
                // In case we are starting to drag a movable object and no selection has been established
                StartSelection(new InputAction.CallbackContext());
            }

            

            if (m_activeInteractable != null)
            {
                // Check for input and send it to the PC
                var leftButtonIsPressed = m_leftMouseButtonReference.action.ReadValue<float>() > 0f;
                var rightButtonIsPressed = m_rightMouseButtonReference.action.ReadValue<float>() > 0f;
                var objectMovementButtonIsPressed = m_objectMovementButtonReference.action.ReadValue<float>() > 0f;

                // Scroll counts as a primary press only when neither the rotation nor the
                // object-movement button is held.
                var scrollValueIsActive = (m_scrollWheelReference.action.ReadValue<float>() != 0f) && (!isPlayerRotationActive) && !objectMovementButtonIsPressed;

                m_xrRayInteractorCustom.GetLineOriginAndDirection(out var lineOrigin, out var lineDirection);
                m_activeInteractable.ProcessInteractable(leftButtonIsPressed || scrollValueIsActive, false, rightButtonIsPressed, objectMovementButtonIsPressed, lineOrigin, lineDirection, m_mouseDeltaPositionReference.action.ReadValue<Vector2>(), scrollValue);
            }
            
            if (scrollValue != 0f)
            {
                // Mouse scroll wheel does not give an ending action, so this is needed for conerting it to a drag and drop style of action.
                EndSelection(new InputAction.CallbackContext());
            }
        }
        

        private void OnDisable()
        {
            m_playerMovementButtonReference.action.started -= OnPlayerMovementStarted;
            m_playerMovementButtonReference.action.canceled -= OnPlayerMovementEnded;

            m_mousePositionReference.action.performed -= OnMouseMoved;

            m_leftMouseButtonReference.action.started -= StartSelection;
            m_leftMouseButtonReference.action.canceled -= EndSelection;
            m_rightMouseButtonReference.action.started -= StartSelection;
            m_rightMouseButtonReference.action.canceled -= EndSelection;

            m_zoomButtonReference.action.performed -= ZoomToObject;

            // Zeroing the counter first makes the following EndSelection clamp at zero and release
            // any grab, whatever presses were outstanding.
            m_selectionCount = 0;
            EndSelection(default);
        }

        private void OnMouseMoved(InputAction.CallbackContext context)
        {
            var mousePosition = context.ReadValue<Vector2>();
            // The screen point is projected onto the near clip plane, and the ray's parent is
            // turned toward that world point.
            var mouseWorldPosition = m_mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, m_mainCamera.nearClipPlane));
            m_xrRayInteractorCustom.transform.parent.LookAt(mouseWorldPosition);
        }

        private void OnLookActionPerformed(InputAction.CallbackContext context)
        {
            Vector2 lookVector = context.ReadValue<Vector2>();

            // Yaw follows horizontal delta and pitch the inverse of vertical delta, scaled by
            // rotation sensitivity with a floor of 0.25; pitch above 200 is shifted by 360 and
            // then clamped to -70 to 70.
            Vector3 newLookAngles = transform.localEulerAngles + new Vector3(-lookVector.y, lookVector.x, 0) * Mathf.Max(m_deviceSettingsService.Settings.PlayerRotationSensitivitySetting.Value, 0.25f);
            if (newLookAngles.x > 200)
                newLookAngles = new Vector3(newLookAngles.x - 360, newLookAngles.y, newLookAngles.z);

            Vector2 middleClamp = new Vector2(-70, 70);

            transform.localEulerAngles = new Vector3(Mathf.Clamp(newLookAngles.x, middleClamp.x, middleClamp.y), newLookAngles.y, newLookAngles.z);
        }

        private void OnPlayerMovementStarted(InputAction.CallbackContext context)
        {
            // Look is attached only while the button is held, so plain mouse motion aims the ray
            // without turning the player.
            m_mouseDeltaPositionReference.action.performed += OnLookActionPerformed;
        }

        private void OnPlayerMovementEnded(InputAction.CallbackContext context)
        {
            m_mouseDeltaPositionReference.action.performed -= OnLookActionPerformed;
        }

        private void StartSelection(InputAction.CallbackContext context)
        {
            // The swallowed press does not raise the counter; the later release still calls
            // EndSelection, and the clamp there keeps the counter at zero.
            if (m_blockInteractionOnFocusRegained)
            {
                m_blockInteractionOnFocusRegained = false;
                return;
            }

            m_selectionCount++;
            if (m_selectionCount == 1 && m_xrRayInteractorCustom.TryGetRaycastHit(out var hit))
            {
                if (!m_xrRayInteractorCustom.IsOverUI || m_xrRayInteractorCustom.IsOverPriorityUI)
                {
                    // While the PC UI is active, clicks never grab world objects, even over
                    // priority UI.
                    if (!m_menusActiveService.IsPCUIActive)
                    {
                        if (m_xrRayInteractorCustom.IsOverPriorityUI && m_xrRayInteractorCustom.TryGetCurrentUIRaycastResult(out var raytraceResult))
                        {
                            // Priority UI closer than the world hit takes the click, and nothing
                            // is grabbed.
                            if (raytraceResult.distance < hit.distance)
                            {
                                return;
                            }
                        }

                        if (hit.transform != null)
                        {
                            var interactables = hit.transform.GetComponentsInParent<PCGrabInteractableCustom>();
                            // The nearest enabled grab component on the hit object or its
                            // ancestors is chosen; disabled ones are skipped.
                            m_activeInteractable = interactables.FirstOrDefault(x => x.enabled);
                        }

                        if (m_activeInteractable != null)
                        {
                            m_xrRayInteractorCustom.IsGrabbingPC = true;
                            // Movement sensitivity is divided by 50 and scaling by 200, while
                            // rotation is passed as is: a setting of 0.1 gives 0.002 for movement
                            // and 0.0005 for scaling.
                            m_activeInteractable.EnterSelection(hit.distance, m_activeInteractable.transform.position - hit.point, hit.point,
                                m_deviceSettingsService.Settings.ObjectMovementSensitivitySetting.Value / 50f, m_deviceSettingsService.Settings.ObjectRotationSensitivitySetting.Value, 
                                m_deviceSettingsService.Settings.ObjectScalingSensitivitySetting.Value / 200f);
                        }
                    }
                }
            }
        }

        private void EndSelection(InputAction.CallbackContext context)
        {
            // Clamped at zero so that releases with no matching counted press cannot drive the
            // counter negative.
            m_selectionCount = System.Math.Max(0, m_selectionCount - 1);
            if (m_selectionCount == 0)
            {
                if (m_activeInteractable != null)
                {
                    m_activeInteractable.ExitSelection();
                }
                m_activeInteractable = null;
                m_xrRayInteractorCustom.IsGrabbingPC = false;
            }
        }

        private void ZoomToObject(InputAction.CallbackContext context)
        {
            if (m_xrRayInteractorCustom.TryGetRaycastHit(out var hit))
            {
                var interactable = hit.transform.GetComponentsInParent<PCGrabInteractableCustom>().FirstOrDefault(x => x.enabled);
                if (interactable == null)
                {
                    return;
                }

                var hitPointOffsetFromInteractable = interactable.transform.position - hit.point;

                // The pivot keeps its offset from the hit point, so the hit point itself lands
                // m_zoomDistanceFromCamera along the camera's forward axis.
                var newInteractableLocation = Camera.main.transform.position + hitPointOffsetFromInteractable + (Camera.main.transform.forward.normalized * m_zoomDistanceFromCamera);

                interactable.MoveTo(newInteractableLocation);
            }
        }
    }
}
