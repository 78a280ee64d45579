/*
 * Drives a desktop-style player rig from mouse and keyboard actions, with an optional pointer and
 * aiming ray routed in through a WindowInputReceiver. Each Update moves the rig, aims the ray,
 * works out a per-frame pointer delta from whichever pointer source is live, applies look while
 * the movement modifier is held, and feeds button, scroll and delta state to the grabbed
 * interactable. Button events call StartSelection and EndSelection, which share a held-input
 * counter so a grab begins on the first press and ends only when every press is released. The
 * scroll wheel is turned into a press and release within a single frame.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using Brareno.WindowInput;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;

namespace Talneto.LanraTixHead.ControllerInput
{
    public class OpenXRBrarenoPlayer : MonoBehaviour
    {
        /// <summary>
        /// Source of the raycast hit, the UI hover flags and the line origin and direction; its
        /// parent transform is what the aiming code rotates.
        /// </summary>
        [SerializeField] private XRRayInteractorCustom m_xrRayInteractorCustom;
        [SerializeField] private InputActionReference m_objectMovementButtonReference;
        [SerializeField] private InputActionReference m_playerMovementButtonReference;
        [SerializeField] private InputActionReference m_leftMouseButtonReference;
        [SerializeField] private InputActionReference m_rightMouseButtonReference;
        [SerializeField] private InputActionReference m_scrollWheelReference;
        [SerializeField] private InputActionReference m_upDownMoveReference;
        [SerializeField] private InputActionReference m_wasdReference;

        /// <summary>
        /// How far ahead of the camera ZoomToObject places the point that was hit.
        /// </summary>
        [SerializeField] private float m_zoomDistanceFromCamera = 1f;

        /// <summary>
        /// Pointer movement since the previous frame, shared by look and by ProcessInteractable.
        /// </summary>
        private Vector2 m_mouseDelta;
        private Vector2 m_lastMousePosition;
        /// <summary>
        /// While false, the next Update records a baseline and reports a zero delta instead of a
        /// jump; ReadPointerPosition clears it when the pointer source changes.
        /// </summary>
        private bool m_hasLastMousePosition;
        /// <summary>
        /// Which pointer source was used last frame, so a switch between routed and local input can
        /// be detected.
        /// </summary>
        private bool m_lastPointerWasRouted;
        /// <summary>
        /// Set and cleared by the started and canceled events of the player-movement button.
        /// </summary>
        private bool m_playerLookActive;

        [SerializeField] private InputActionReference m_mousePositionReference;

        [Tooltip("Supplies Brareno's aiming ray. Found in the scene when left unassigned; when absent or disconnected the ray falls back to the local mouse.")]
        [SerializeField] private WindowInputReceiver m_brarenoReceiver;

        [SerializeField] private InputActionReference m_zoomButtonReference;

        private PCGrabInteractableCustom m_activeInteractable;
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

        private void OnApplicationFocus(bool focus)
        {
            if (!focus)
                m_blockInteractionOnFocusRegained = true;
        }

        private void Awake()
        {
            m_mainCamera = Camera.main;
            // With nothing assigned in the inspector, the scene is searched once; if no receiver
            // is found the field stays null and every routed path is skipped.
            if (m_brarenoReceiver == null)
            {
                m_brarenoReceiver = FindObjectOfType<WindowInputReceiver>();
            }
        }

        private void OnEnable()
        {
            m_playerMovementButtonReference.action.started += OnPlayerMovementStarted;
            m_playerMovementButtonReference.action.canceled += OnPlayerMovementEnded;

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
            bool playerMovementActive = m_playerMovementButtonReference.action.ReadValue<float>() > 0f;

            // Player movement
            var inputVector = m_wasdReference.action.ReadValue<Vector2>();
            float rotationSpeedMultiplier = 0.01f;
            float moveSpeedMultiplier = Mathf.Max(0.01f, 0.01f);
            // With the modifier held, scroll is added to forward input after scaling by 0.01
            // twice: a reading of 120 adds 0.012 to input y, which the 0.01 step scale below turns
            // into 0.00012 units along camera forward.
            inputVector += new Vector2(0f, playerMovementActive ? m_scrollWheelReference.action.ReadValue<float>() * moveSpeedMultiplier * rotationSpeedMultiplier : 0f);

            var movement = (Camera.main.transform.right * inputVector.x) + (Camera.main.transform.forward * inputVector.y);
            // Vertical input is added in world up after the camera-relative sum, so up and down
            // ignore camera pitch.
            transform.position += (movement + new Vector3(0, m_upDownMoveReference.action.ReadValue<float>(), 0)) * moveSpeedMultiplier;

            // Aiming runs before any interactable is processed, so the line origin and direction
            // read below belong to this frame.
            UpdateAim();

            Vector2 pointerPosition = ReadPointerPosition();
            // The first frame after a reset yields a zero delta, so a fresh or switched pointer
            // never produces a jump in look or drag.
            if (m_hasLastMousePosition)
            {
                m_mouseDelta = pointerPosition - m_lastMousePosition;
            }
            else
            {
                m_mouseDelta = Vector2.zero;
                m_hasLastMousePosition = true;
            }
            m_lastMousePosition = pointerPosition;

            // Player look — pointer deltas rotate while the modifier is held
            if (m_playerLookActive)
            {
                ProcessLook(m_mouseDelta);
            }

            // Click / drag handling
            var scrollValue = m_scrollWheelReference.action.ReadValue<float>();
            // Scroll has no started event, so it is fed in as a synthetic press here and released
            // at the end of the frame.
            if (scrollValue != 0f)
            {
                StartSelection(new InputAction.CallbackContext());
            }

            if (m_activeInteractable != null)
            {
                bool leftButtonIsPressed = m_leftMouseButtonReference.action.ReadValue<float>() > 0f;
                bool rightButtonIsPressed = m_rightMouseButtonReference.action.ReadValue<float>() > 0f;
                bool objectMovementButtonIsPressed = m_objectMovementButtonReference.action.ReadValue<float>() > 0f;
                // Scroll counts as a primary press only when neither modifier is held, so
                // scrolling during player movement or object movement does not drag.
                bool scrollValueIsActive = (m_scrollWheelReference.action.ReadValue<float>() != 0f) && !playerMovementActive && !objectMovementButtonIsPressed;
                m_xrRayInteractorCustom.GetLineOriginAndDirection(out var lineOrigin, out var lineDirection);
                // The second argument is always false here; the pointer delta is the polled one,
                // not read from an action.
                m_activeInteractable.ProcessInteractable(leftButtonIsPressed || scrollValueIsActive, false, rightButtonIsPressed, objectMovementButtonIsPressed, lineOrigin, lineDirection, m_mouseDelta, scrollValue);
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
            m_leftMouseButtonReference.action.started -= StartSelection;
            m_leftMouseButtonReference.action.canceled -= EndSelection;
            m_rightMouseButtonReference.action.started -= StartSelection;
            m_rightMouseButtonReference.action.canceled -= EndSelection;
            m_zoomButtonReference.action.performed -= ZoomToObject;
        }

        private Vector2 ReadPointerPosition()
        {
            // Routed input counts only when a receiver exists, reports a connection and exposes a
            // routed mouse; any of these failing falls back to the local pointer action.
            bool routed = m_brarenoReceiver != null && m_brarenoReceiver.IsConnected && m_brarenoReceiver.RoutedMouse != null;

            // Reset the baseline on a source switch so the handoff never carries a stale or bogus frame delta
            if (routed != m_lastPointerWasRouted)
            {
                m_lastPointerWasRouted = routed;
                m_hasLastMousePosition = false;
            }

            if (!routed)
            {
                return m_mousePositionReference.action.ReadValue<Vector2>();
            }

            // The routed pointer is read straight from the routed device's position control.
            return m_brarenoReceiver.RoutedMouse.position.ReadValue();
        }

        // Not subscribed: Update applies look once a frame with the polled delta
        private void OnMouseMoved(InputAction.CallbackContext context)
        {
            if (m_playerLookActive)
            {
                ProcessLook(m_mouseDelta);
            }
        }

        // Routed ray first; otherwise the ray follows the local mouse.
        private void UpdateAim()
        {
            Vector2 mousePosition;
            Vector3 mouseWorldPosition;
            Vector3 origin = default;
            Vector3 direction = default;

            // Only the routed direction is used; the ray's parent is rotated to face it and its
            // position is left unchanged.
            if (m_brarenoReceiver != null && m_brarenoReceiver.TryGetRoutedRay(out origin, out direction))
            {
                m_xrRayInteractorCustom.transform.parent.rotation = Quaternion.LookRotation(direction);
                return;
            }

            mousePosition = m_mousePositionReference.action.ReadValue<Vector2>();
            // The screen point is projected onto the near clip plane of the camera cached in
            // Awake, and the ray's parent is turned toward that world point.
            mouseWorldPosition = m_mainCamera.ScreenToWorldPoint(new Vector3(mousePosition.x, mousePosition.y, m_mainCamera.nearClipPlane));
            m_xrRayInteractorCustom.transform.parent.LookAt(mouseWorldPosition);
        }

        // Context-driven path, unused since mouse-delta polling took over player look
        private void OnLookActionPerformed(InputAction.CallbackContext context)
        {
            ProcessLook(context.ReadValue<Vector2>());
        }

        private void ProcessLook(Vector2 lookVector)
        {
            // Yaw follows horizontal delta and pitch the inverse of vertical delta, scaled by
            // 0.25: a delta of (4, 2) adds 1 degree of yaw and subtracts 0.5 degrees of pitch.
            Vector3 newLookAngles = transform.localEulerAngles + new Vector3(-lookVector.y, lookVector.x, 0f) * Mathf.Max(0.1f, 0.25f);
            // Euler pitch comes back in the range 0 to 360, so values above 200 are shifted
            // negative; for example 350 becomes -10, which lets the symmetric clamp work.
            if (newLookAngles.x > 200)
                newLookAngles = new Vector3(newLookAngles.x - 360, newLookAngles.y, newLookAngles.z);

            Vector2 middleClamp = new Vector2(-70f, 70f);
            // Pitch is held between -70 and 70 degrees; yaw and roll pass through.
            transform.localEulerAngles = new Vector3(Mathf.Clamp(newLookAngles.x, middleClamp.x, middleClamp.y), newLookAngles.y, newLookAngles.z);
        }

        private void OnPlayerMovementStarted(InputAction.CallbackContext context)
        {
            m_playerLookActive = true;
        }

        private void OnPlayerMovementEnded(InputAction.CallbackContext context)
        {
            m_playerLookActive = false;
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

            // A press that arrives while another is held only raises the counter, so a scroll
            // during a drag does not start a second grab.
            m_selectionCount++;
            if (m_selectionCount == 1 && m_xrRayInteractorCustom.TryGetRaycastHit(out var hit))
            {
                // World objects are grabbable when the ray is not over UI, or is over priority UI
                // that lies behind the world hit.
                if (!m_xrRayInteractorCustom.IsOverUI || m_xrRayInteractorCustom.IsOverPriorityUI)
                {
                    if (m_xrRayInteractorCustom.IsOverPriorityUI && m_xrRayInteractorCustom.TryGetCurrentUIRaycastResult(out var raytraceResult))
                    {
                        // Priority UI closer than the world hit takes the click, and nothing is
                        // grabbed.
                        if (raytraceResult.distance < hit.distance)
                        {
                            return;
                        }
                    }

                    if (hit.transform != null)
                    {
                        var interactables = hit.transform.GetComponentsInParent<PCGrabInteractableCustom>();
                        // The nearest enabled grab component on the hit object or its ancestors is
                        // chosen; disabled ones are skipped.
                        m_activeInteractable = interactables.FirstOrDefault(x => x.enabled);
                    }

                    if (m_activeInteractable != null)
                    {
                        m_xrRayInteractorCustom.IsGrabbingPC = true;
                        // Passes the hit distance, the offset from the hit point to the object's
                        // pivot, the hit point and three fixed factors; OpenXRPlayer fills these
                        // last three from its movement, rotation and scaling sensitivity settings.
                        m_activeInteractable.EnterSelection(hit.distance, m_activeInteractable.transform.position - hit.point, hit.point, 0.002f, 0.1f, 0.0005f);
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
