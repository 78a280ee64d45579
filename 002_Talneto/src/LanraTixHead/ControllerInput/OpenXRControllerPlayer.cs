/*
 * Lets an XR controller grab and manipulate scene objects. Pressing the grab or movement action
 * raycasts from the ray interactor, and the first enabled PCGrabInteractableCustom on the hit or
 * its parents enters selection. From then on, LateUpdate feeds the ray and thumbstick into
 * ProcessInteractable each frame until the same control is released. The rotate, scale and move
 * toggles pick a single manipulation mode, which together with the hovered object sets the pointer
 * tint. Holding the move toggle for a second instead pulls the hovered object in front of the
 * camera, and subclasses are told through OnAllowPlayerMovementChanged when the player may move.
 */
using Talneto.LanraTixHead.Systems.ControllerInput.GrabInteractable;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System.Linq;
using System.Timers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTixHead.ControllerInput
{
    public class OpenXRControllerPlayer : MonoBehaviour
    {
        [SerializeField]
        private InputActionReference m_inputActionReference;
        [SerializeField]
        protected InputActionReference m_movementActionReference;
        [SerializeField]
        protected InputActionReference m_uiNavigationActionReference;
        [SerializeField]
        private InputActionReference m_moveToggle;
        [SerializeField]
        private InputActionReference m_rotateToggle;
        [SerializeField]
        private InputActionReference m_scaleToggle;
        [SerializeField]
        protected XRRayInteractorCustom m_xrRayInteractorCustom;
        [SerializeField]
        private Image m_pointerColor;
        [SerializeField]
        private ControllerPointerColor[] m_pointerSettings;
        [SerializeField]
        private float m_zoomDistanceFromCamera = 1;

        /// <summary>
        /// Any reading above zero counts as pressed, so an analog trigger registers at its
        /// slightest travel.
        /// </summary>
        protected bool IsGrabbed => m_inputActionReference.action.ReadValue<float>() > 0;

        private ISelectHoverService m_selectHoverService;
        protected IDeviceSettingsService m_deviceSettingsService;
        private IUnityThreadHelperService m_unityThreadHelperService;

        /// <summary>
        /// Holds one mode at a time, so at most one of the translate, rotate and scale flags passed
        /// to ProcessInteractable is true; None leaves only plain grabbing.
        /// </summary>
        protected ManipulationMode m_currentManipulationMode;

        protected PCGrabInteractableCustom m_activeInteractable;
        private PCGrabInteractableCustom m_hoveredInteractable;
        protected Camera m_mainCamera;

        /// <summary>
        /// Measures the move-toggle long press; m_timerStarted stays true from the press until the
        /// timer fires, and DeselectPanning reads it to tell a tap from a hold.
        /// </summary>
        private Timer m_timer;
        private bool m_timerStarted;

        /// <summary>
        /// The control that began the current grab; only its release ends the grab, and hover
        /// changes are ignored while it is set.
        /// </summary>
        private InputControl m_currentInteraction;

        [Inject]
        private void Construct(
            ISelectHoverService selectHoverService,
            IDeviceSettingsService deviceSettingsService,
            IUnityThreadHelperService unityThreadHelperService)
        {
            m_selectHoverService = selectHoverService;
            m_deviceSettingsService = deviceSettingsService;
            m_unityThreadHelperService = unityThreadHelperService;
        }

        /// <summary>
        /// The event handlers only report later changes, so the end of this method replays the
        /// current hover and movement setting to bring the pointer and movement state up to date.
        /// </summary>
        protected virtual void OnEnable()
        {
            m_selectHoverService.OnObjectHoverEnter += OnObjectHoverEnter;
            m_selectHoverService.OnObjectHoverExit += OnObjectHoverExit;

            m_inputActionReference.action.started += OnInputActionStarted;
            m_movementActionReference.action.started += OnInputActionStarted;
            m_inputActionReference.action.canceled += OnInputActionEnded;
            m_movementActionReference.action.canceled += OnInputActionEnded;

            m_moveToggle.action.started += SelectPanning;
            m_moveToggle.action.canceled += DeselectPanning;
            m_rotateToggle.action.started += SelectRotation;
            m_scaleToggle.action.started += SelectScaling;

            m_mainCamera = Camera.main;

            OnObjectHoverEnter(m_selectHoverService.CurrentObjectHover);
            OnAllowPlayerMovementChanged(m_deviceSettingsService.Settings.AllowPlayerMovement.Value);
        }

        protected virtual void LateUpdate()
        {
            TryNavigateUI();
            // While the ray is over UI and a mode is active, hover is cleared so the tinted
            // pointer drops; ChangeHoveredObject ignores this during a grab.
            if (m_xrRayInteractorCustom.IsOverUI && m_currentManipulationMode != ManipulationMode.None)
            {
                ChangeHoveredObject(null);
            }

            if (m_activeInteractable != null)
            {
                // The grab state is polled every frame rather than taken from events, so
                // ProcessInteractable sees the release as soon as the trigger returns to zero.
                var isGrabbed = m_inputActionReference.action.ReadValue<float>() > 0;
                m_xrRayInteractorCustom.GetLineOriginAndDirection(out var lineOrigin, out Vector3 lineDirection);

                // The thumbstick vector goes in both as the 2D movement input and, through its y
                // component, as the scalar input.
                m_activeInteractable.ProcessInteractable(
                    isGrabbed,
                    m_currentManipulationMode == ManipulationMode.Translating,
                    m_currentManipulationMode == ManipulationMode.Rotating,
                    m_currentManipulationMode == ManipulationMode.Scaling,
                    lineOrigin,
                    lineDirection,
                    GetObjectMovementVector(),
                    GetObjectMovementVector().y);
            }
        }

        private void OnDisable()
        {
            m_selectHoverService.OnObjectHoverEnter -= OnObjectHoverEnter;
            m_selectHoverService.OnObjectHoverExit -= OnObjectHoverExit;

            m_deviceSettingsService.Settings.AllowPlayerMovement.ValueChanged -= OnAllowPlayerMovementChanged;

            m_inputActionReference.action.started -= OnInputActionStarted;
            m_movementActionReference.action.started -= OnInputActionStarted;
            m_inputActionReference.action.canceled -= OnInputActionEnded;
            m_movementActionReference.action.canceled -= OnInputActionEnded;


            m_moveToggle.action.started -= SelectPanning;
            m_moveToggle.action.canceled -= DeselectPanning;
            m_rotateToggle.action.started -= SelectRotation;
            m_scaleToggle.action.started -= SelectScaling;
        }

        /// <summary>
        /// Virtual so subclasses can source the manipulation vector differently; the base reads the
        /// movement action's 2D value.
        /// </summary>
        protected virtual Vector2 GetObjectMovementVector()
        {
            return m_movementActionReference.action.ReadValue<Vector2>();
        }

        /// <summary>
        /// Only the first pressed control starts a grab; a second press of either action while one
        /// is held is ignored until the first is released.
        /// </summary>
        private void OnInputActionStarted(InputAction.CallbackContext context)
        {
            if (m_currentInteraction == null)
            {
                m_currentInteraction = context.control;
                if (m_xrRayInteractorCustom.TryGetRaycastHit(out var hit) && hit.transform != null)
                {
                    // A hit behind ordinary UI is not grabbed, but priority UI lets the grab
                    // through.
                    if (!m_xrRayInteractorCustom.IsOverUI || m_xrRayInteractorCustom.IsOverPriorityUI)
                    {
                        if (hit.transform != null)
                        {
                            var interactables = hit.transform.GetComponentsInParent<PCGrabInteractableCustom>();
                            m_activeInteractable = interactables.FirstOrDefault(x => x.enabled);
                        }
                        if (m_activeInteractable != null)
                        {
                            // Passing object position minus hit point lets the interactable keep
                            // the object at the same offset from where the ray struck it.
                            m_activeInteractable.EnterSelection(
                                hit.distance,
                                m_activeInteractable.transform.position - hit.point,
                                hit.point,
                                m_deviceSettingsService.Settings.ObjectMovementSensitivitySetting.Value,
                                m_deviceSettingsService.Settings.ObjectRotationSensitivitySetting.Value,
                                m_deviceSettingsService.Settings.ObjectScalingSensitivitySetting.Value);
                        }
                    }
                }

                // Movement is allowed only if the setting is on and nothing was grabbed; with the
                // setting on and an object held, subclasses receive false.
                OnAllowPlayerMovementChanged(m_deviceSettingsService.Settings.AllowPlayerMovement.Value && m_activeInteractable == null);
            }
        }

        /// <summary>
        /// A release from the other action, for example the thumbstick while the trigger holds the
        /// grab, does not match and leaves the grab in place.
        /// </summary>
        private void OnInputActionEnded(InputAction.CallbackContext context)
        {
            if (m_currentInteraction == context.control)
            {
                m_currentInteraction = null;
                if (m_activeInteractable != null)
                {
                    m_activeInteractable.ExitSelection();
                }
                m_activeInteractable = null;

                OnAllowPlayerMovementChanged(m_deviceSettingsService.Settings.AllowPlayerMovement.Value);

                // Hover updates were dropped during the grab, so the current hover is reapplied to
                // bring the pointer up to date.
                OnObjectHoverEnter(m_selectHoverService.CurrentObjectHover);
            }
        }

        /// <summary>
        /// Starts a one-second timer: if it fires first, OnTimerElapsed moves the hovered object;
        /// if the button is released first, DeselectPanning toggles translate mode.
        /// </summary>
        private void SelectPanning(InputAction.CallbackContext context)
        {
            m_timer = new Timer(1000);
            m_timer.Elapsed += OnTimerElapsed;
            m_timer.Start();

            m_timerStarted = true;
        }

        private void DeselectPanning(InputAction.CallbackContext context)
        {
            // After a long press the timer has already cleared m_timerStarted, so that release
            // does not toggle the mode as well.
            if (m_timerStarted)
            {
                m_timer.Stop();
                m_timer.Elapsed -= OnTimerElapsed;
                m_timer.Dispose();

                ChangeManipulationMode(ManipulationMode.Translating);
            }
        }

        private void SelectRotation(InputAction.CallbackContext context)
        {
            ChangeManipulationMode(ManipulationMode.Rotating);
        }

        private void SelectScaling(InputAction.CallbackContext context)
        {
            ChangeManipulationMode(ManipulationMode.Scaling);
        }

        /// <summary>
        /// System.Timers raises Elapsed on a worker thread, so the Unity object work is marshalled
        /// to the main thread.
        /// </summary>
        private void OnTimerElapsed(object sender, ElapsedEventArgs e)
        {
            m_timer.Stop();
            m_timer.Elapsed -= OnTimerElapsed;
            m_timer.Dispose();

            m_timerStarted = false;

            m_unityThreadHelperService.EnsureMainThread(() =>
            {
                if (m_hoveredInteractable != null && m_xrRayInteractorCustom.TryGetRaycastHit(out var hit))
                {
                    var objectToPointOffset = m_hoveredInteractable.transform.position - hit.point;
                    // The hit point lands one zoom distance ahead of the camera. Example: camera
                    // (0,1,0) facing +z, zoom 1, object (2,1,5), hit (2,1,4.5) gives offset
                    // (0,0,0.5) and a new position of (0,1,1.5).
                    var newPosition = Camera.main.transform.position + objectToPointOffset + Camera.main.transform.forward.normalized * m_zoomDistanceFromCamera;
                    m_hoveredInteractable.MoveTo(newPosition);
                }
            });
        }

        private void OnObjectHoverEnter(HitEventData data)
        {
            ChangeHoveredObject(data);
        }

        private void OnObjectHoverExit(HitEventData data)
        {
            ChangeHoveredObject(null);
        }

        /// <summary>
        /// Returns early during a grab so the pointer and hovered object stay fixed until release.
        /// </summary>
        private void ChangeHoveredObject(HitEventData data)
        {
            if (m_currentInteraction != null)
            {
                return;
            }

            if (data != null && data.TargetObject != null)
            {
                PCGrabInteractableCustom[] interactables = data.TargetObject.GetComponentsInParent<PCGrabInteractableCustom>();
                m_hoveredInteractable = interactables.FirstOrDefault(x => x.enabled);
            }
            else
            {
                m_hoveredInteractable = null;
            }
            // The mode tint shows only while an interactable is hovered; otherwise the None entry
            // is used.
            SetPointerColor(m_hoveredInteractable != null ? m_currentManipulationMode : ManipulationMode.None);
        }

        private void ChangeManipulationMode(ManipulationMode manipulationMode)
        {
            // Choosing the active mode again turns it off: Rotating plus rotate gives None, while
            // Rotating plus scale gives Scaling.
            m_currentManipulationMode = m_currentManipulationMode == manipulationMode ? ManipulationMode.None : manipulationMode;
            ChangeHoveredObject(m_selectHoverService.CurrentObjectHover);
        }

        private void SetPointerColor(ManipulationMode mode)
        {
            if (m_pointerColor != null)
            {
                // First throws if no entry matches, so m_pointerSettings must hold an entry for
                // every mode, None included.
                var colorSettings = m_pointerSettings.First(x => x.Mode == mode);
                m_pointerColor.color = colorSettings.Color;
                // The None entry hides the pointer image instead of tinting it.
                m_pointerColor.enabled = colorSettings.Mode != ManipulationMode.None;
            }
        }

        /// <summary>
        /// Lets the thumbstick adjust UI under the ray: x moves a slider and y scrolls a scroll
        /// rect, each found on the hit object or its parents, once per frame while the stick is
        /// held.
        /// </summary>
        private void TryNavigateUI()
        {
            var input = m_uiNavigationActionReference.action.ReadValue<Vector2>();
            if (input == Vector2.zero || !m_xrRayInteractorCustom.IsOverUI || !m_xrRayInteractorCustom.TryGetCurrentUIRaycastResult(out RaycastResult results))
            {
                return;
            }

            // slider navigation
            if (input.x != 0)
            {
                var slider = results.gameObject.GetComponentInParent<Slider>();
                if (slider != null)
                {
                    if (slider.wholeNumbers)
                    {
                        // Whole-number sliders step by the rounded stick value each frame, so x =
                        // 0.4 adds nothing and x = 0.9 adds 1.
                        slider.value += Mathf.RoundToInt(input.x);
                    }
                    else
                    {
                        var sliderSpeed = 0.01f;
                        // Other sliders move by 0.01 times x in value units per frame, e.g. full
                        // stick adds 0.01.
                        slider.value += input.x * sliderSpeed;
                    }
                }
            }

            // scroll rect navigation
            if (input.y != 0)
            {
                var scrollRect = results.gameObject.GetComponentInParent<ScrollRect>();
                var scrollSpeed = 0.01f;
                if (scrollRect != null)
                {
                    // The x position is forced to 0 and y grows with stick up, e.g. 0.5 with full
                    // stick becomes 0.51.
                    scrollRect.normalizedPosition = new Vector2(0, scrollRect.normalizedPosition.y + input.y * scrollSpeed);
                }
            }
        }

        /// <summary>
        /// Hook for subclasses; the base class does nothing with the allowed state.
        /// </summary>
        protected virtual void OnAllowPlayerMovementChanged(bool allowMovement) { }
    }
}
