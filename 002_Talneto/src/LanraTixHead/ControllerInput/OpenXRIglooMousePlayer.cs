/*
 * Drives grabbing with a mouse that steers the ray: mouse position turns the ray's parent toward
 * the point under the cursor, and left click, right click and scroll wheel each open a selection.
 * Overlapping presses are counted so they share one grab. Update maps the button states to grab,
 * rotate and scale flags and passes mouse delta and scroll into ProcessInteractable. The component
 * enables itself only when the controller type setting is 0, and OpenXRIglooPlayer reuses the
 * controller player unchanged.
 */
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Talneto.LanraTixHead.ControllerInput
{
    public class OpenXRIglooMousePlayer : MonoBehaviour
    {
        [SerializeField]
        private XRRayInteractorCustom m_xrRayInteractorCustom;
        [SerializeField]
        private InputActionReference m_objectMovementButtonReference;
        [SerializeField]
        private InputActionReference m_leftMouseButtonReference;
        [SerializeField]
        private InputActionReference m_rightMouseButtonReference;
        [SerializeField]
        private InputActionReference m_scrollWheelReference;
        [SerializeField]
        private InputActionReference m_mouseDeltaPositionReference;
        [SerializeField]
        private InputActionReference m_mousePositionReference;

        private PCGrabInteractableCustom m_activeInteractable;
        private IDeviceSettingsService m_deviceSettingsService;
        private IMenusActiveService m_menusActiveService;

        private Camera m_mainCamera;
        /// <summary>
        /// Number of active press sources; a grab starts when it reaches 1 and ends when it returns
        /// to 0.
        /// </summary>
        private int m_selectionCount;

        public LanraTixHandedness LanraTixHandedness => LanraTixHandedness.Middle;

        [Inject]
        private void Construct(
            IDeviceSettingsService deviceSettingsService,
            IMenusActiveService menusActiveService)
        {
            m_deviceSettingsService = deviceSettingsService;
            m_menusActiveService = menusActiveService;
        }

        /// <summary>
        /// The controller-type subscription is made here and removed in OnDestroy, not in
        /// OnEnable/OnDisable, because the handler itself switches this component on and off.
        /// </summary>
        private void Awake()
        {
            m_mainCamera = Camera.main;

            m_deviceSettingsService.Settings.ControllerTypeSetting.ValueChanged += OnControllerChanged;
            OnControllerChanged(m_deviceSettingsService.Settings.ControllerTypeSetting.Value);
        }

        private void OnEnable()
        {
            m_mousePositionReference.action.performed += OnMouseMoved;

            m_leftMouseButtonReference.action.started += StartSelection;
            m_leftMouseButtonReference.action.canceled += EndSelection;
            m_rightMouseButtonReference.action.started += StartSelection;
            m_rightMouseButtonReference.action.canceled += EndSelection;
        }

        private void Update()
        {
            var scrollActionValue = m_scrollWheelReference.action.ReadValue<float>();
            // Scroll has no press and release events, so a nonzero frame is a one-frame selection
            // opened here and closed at the end; if a button already holds the grab, the count
            // goes 1 to 2 and back to 1.
            if (scrollActionValue != 0)
            {
                StartSelection(default);
            }

            if (m_activeInteractable != null)
            {
                var scrollActionActive = scrollActionValue != 0;
                var leftMouseActionActive = m_leftMouseButtonReference.action.ReadValue<float>() > 0;
                var rightMouseActionActive = m_rightMouseButtonReference.action.ReadValue<float>() > 0;
                var objectMovementActionActive = m_objectMovementButtonReference.action.ReadValue<float>() > 0;

                // Left click grabs, right click rotates and the movement button scales; scroll
                // alone counts as a grab, but with the movement button it scales instead.
                // Translation is never requested.
                var isGrabbed = (leftMouseActionActive || (scrollActionActive && !objectMovementActionActive));
                var rotateModeActive = rightMouseActionActive;
                var scaleModeActive = objectMovementActionActive;

                m_xrRayInteractorCustom.GetLineOriginAndDirection(out var lineOrigin, out Vector3 lineDirection);

                m_activeInteractable.ProcessInteractable(
                    isGrabbed,
                    false,
                    rotateModeActive,
                    scaleModeActive,
                    lineOrigin,
                    lineDirection,
                    m_mouseDeltaPositionReference.action.ReadValue<Vector2>(),
                    scrollActionValue);
            }

            if (scrollActionValue != 0)
            {
                EndSelection(default);
            }
        }

        private void OnDisable()
        {
            m_mousePositionReference.action.performed -= OnMouseMoved;

            m_leftMouseButtonReference.action.started -= StartSelection;
            m_leftMouseButtonReference.action.canceled -= EndSelection;

            m_rightMouseButtonReference.action.started -= StartSelection;
            m_rightMouseButtonReference.action.canceled -= EndSelection;

            // Zeroing the count first makes the EndSelection call reach zero and release any held
            // object, whatever presses are outstanding.
            m_selectionCount = 0;
            EndSelection(default);
        }

        private void OnDestroy()
        {
            m_deviceSettingsService.Settings.ControllerTypeSetting.ValueChanged -= OnControllerChanged;
        }

        private void OnControllerChanged(int controllerInt)
        {
            // Only value 0 selects mouse control; any other value disables this component and
            // resets the ray parent's local rotation.
            var mouseControllerType = controllerInt == 0;
            this.enabled = mouseControllerType;

            if (!mouseControllerType)
            {
                m_xrRayInteractorCustom.transform.parent.localEulerAngles = Vector3.zero;
            }
        }

        private void OnMouseMoved(InputAction.CallbackContext context)
        {
            var mouseScreenPosition = context.ReadValue<Vector2>();
            // Projecting at the near clip plane gives a world point under the cursor, so LookAt
            // aims the ray through it.
            var mouseWorldPosition = m_mainCamera.ScreenToWorldPoint(new Vector3(mouseScreenPosition.x, mouseScreenPosition.y, m_mainCamera.nearClipPlane));
            m_xrRayInteractorCustom.transform.parent.LookAt(mouseWorldPosition);
        }

        private void StartSelection(InputAction.CallbackContext context)
        {
            m_selectionCount += 1;

            // Only the first overlapping press raycasts; later ones just raise the count and share
            // the existing grab.
            if (m_selectionCount == 1 && m_xrRayInteractorCustom.TryGetRaycastHit(out var hit))
            {
                if (!m_xrRayInteractorCustom.IsOverUI || m_xrRayInteractorCustom.IsOverPriorityUI)
                {
                    if (!m_menusActiveService.IsPCUIActive)
                    {
                        if (hit.transform != null)
                        {
                            var interactables = hit.transform.GetComponentsInParent<PCGrabInteractableCustom>();
                            m_activeInteractable = interactables.FirstOrDefault(x => x.enabled);
                        }
                        if (m_activeInteractable != null)
                        {
                            // Movement sensitivity is divided by 50 and scaling sensitivity by 200
                            // before use, while rotation sensitivity is passed as is.
                            m_activeInteractable.EnterSelection(
                                hit.distance,
                                m_activeInteractable.transform.position - hit.point,
                                hit.point,
                                m_deviceSettingsService.Settings.ObjectMovementSensitivitySetting.Value / 50,
                                m_deviceSettingsService.Settings.ObjectRotationSensitivitySetting.Value,
                                m_deviceSettingsService.Settings.ObjectScalingSensitivitySetting.Value / 200);
                        }
                    }
                }
            }
        }

        private void EndSelection(InputAction.CallbackContext context)
        {
            // Clamped so extra releases, such as the one OnDisable sends, cannot drive the count
            // below zero.
            m_selectionCount = Math.Max(0, m_selectionCount - 1);

            if (m_selectionCount == 0)
            {
                if (m_activeInteractable != null)
                {
                    m_activeInteractable.ExitSelection();
                }
                m_activeInteractable = null;
            }
        }
    }

    /// <summary>
    /// Uses the XR controller behaviour with no overrides.
    /// </summary>
    public class OpenXRIglooPlayer : OpenXRControllerPlayer
    {
    }
}
