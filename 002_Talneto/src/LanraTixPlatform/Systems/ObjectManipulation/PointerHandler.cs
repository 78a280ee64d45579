/*
 * Turns one interactor's raycast and trigger input into hover and click calls on the select-hover
 * and pointer services. While the interactor is not grabbing, each Update compares the hit
 * GameObject with the last one and sends hover updates only when it changes and the pointer is not
 * over UI. A trigger press resets the timer, records whether it began over UI, and calls
 * PointerDown. A release calls Click when the press lasted under 0.5 seconds, then calls
 * PointerUp. Input callbacks are added in OnEnable and removed in OnDisable.
 */
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class PointerHandler : MonoBehaviour
    {
        [SerializeField] private InputActionReference m_inputActionReference;

        private ILanraTixInteractor m_lanraTixInteractor;
        private ISelectHoverService m_selectHoverService;
        private IPointerService m_pointerService;
        private IMenusActiveService m_menusActiveService;

        private GameObject m_currentGameObject = null;
        
        //Click thingies
        private readonly float m_maxClickDuration = 0.5f;
        /// <summary>
        /// True between press and release; Update adds frame time to m_timePassed only while it is
        /// set.
        /// </summary>
        private bool m_triggerPressed;
        /// <summary>
        /// Captured at press time, so a press that starts over UI still counts as over UI when
        /// released elsewhere.
        /// </summary>
        private bool m_startedOverUI;
        private float m_timePassed;

        [Inject]
        private void Construct(ISelectHoverService selectHoverService, IPointerService pointerService, IMenusActiveService menusActiveService)
        {
            m_selectHoverService = selectHoverService;
            m_pointerService = pointerService;
            m_menusActiveService = menusActiveService;
        }

        void Awake()
        {
            // The interactor must be on the same GameObject; a right or middle hand becomes the
            // primary pointer here.
            m_lanraTixInteractor = GetComponent<ILanraTixInteractor>();

            //Prepare the right/middle hand as primary pointer as soon as possible
            if (m_lanraTixInteractor.LanraTixHandedness == LanraTixHandedness.Middle ||
                m_lanraTixInteractor.LanraTixHandedness == LanraTixHandedness.Right)
            {
                m_pointerService.PrimaryPointer = m_lanraTixInteractor;
            }
        }

        void OnEnable()
        {
            m_inputActionReference.action.performed += TriggerPressed;

            m_inputActionReference.action.canceled += TriggerReleased;
        }

        void Update()
        {
            //While grabbing using hover events is wrong
            if (!m_lanraTixInteractor.IsGrabbing)
            {
                if (m_lanraTixInteractor.TryGetRaycastHit(out RaycastHit raycastHit))
                {
                    // A hit without a collider is treated as hitting no GameObject.
                    GameObject hitGameObject = raycastHit.collider == null ? null : raycastHit.collider.gameObject;
                    // Hover is sent only on a change of target, so resting on one object produces
                    // no repeated calls.
                    if (m_currentGameObject != hitGameObject)
                    {
                        HitEventData hitEventData = new HitEventData(Selectable.GetSelectable(hitGameObject),
                            hitGameObject, raycastHit.point, m_lanraTixInteractor);
                        
                        // Over UI, no hover is sent, but m_currentGameObject is still updated
                        // below. A target change that happens over UI is therefore never reported
                        // later.
                        if (!m_lanraTixInteractor.IsOverUI)
                        {
                            m_selectHoverService.SetHoverObject(hitEventData);
                            m_selectHoverService.SetSelectableHover(hitEventData);
                        }
                    }

                    m_currentGameObject = hitGameObject;
                }
                else if (m_currentGameObject != null)
                {
                    HitEventData hitEventData = new HitEventData(null, null, Vector3.zero, m_lanraTixInteractor);
                    if (!m_lanraTixInteractor.IsOverUI)
                    {
                        m_selectHoverService.SetHoverObject(hitEventData);
                        m_selectHoverService.SetSelectableHover(hitEventData);
                    }

                    m_currentGameObject = null;
                }
            }

            if (m_triggerPressed)
            {
                // Example: three frames of 0.2 seconds each add up to 0.6, which is at least
                // m_maxClickDuration, so the release will not click.
                m_timePassed += Time.deltaTime;
            }
        }

        void OnDisable()
        {
            m_inputActionReference.action.performed -= TriggerPressed;

            m_inputActionReference.action.canceled -= TriggerReleased;
        }

        private void TriggerPressed(InputAction.CallbackContext context)
        {
            m_timePassed = 0;
            m_triggerPressed = true;
            m_startedOverUI = m_lanraTixInteractor.IsOverUI;
            m_pointerService.PointerDown(m_lanraTixInteractor);
        }

        private void TriggerReleased(InputAction.CallbackContext context)
        {
            m_triggerPressed = false;
            // Strictly less than: a press of exactly 0.5 seconds is not a click.
            if (m_timePassed < m_maxClickDuration)
            {
                Click();
            }

            // PointerUp comes after Click, so click handling always precedes the pointer-up call.
            m_pointerService.PointerUp(m_lanraTixInteractor);
        }
        
        private void Click()
        {
            // Empty hit data is used when the raycast finds nothing at release.
            HitEventData hitEventData = new HitEventData(null, null, Vector3.zero, m_lanraTixInteractor);
            if (m_lanraTixInteractor.TryGetRaycastHit(out RaycastHit raycastHit))
            {
                GameObject hitGameObject = raycastHit.collider == null ? null : raycastHit.collider.gameObject;
                hitEventData = new HitEventData(Selectable.GetSelectable(hitGameObject), hitGameObject, raycastHit.point, m_lanraTixInteractor);
            }
            
            // Clicking with any hand makes that interactor the primary pointer.
            m_pointerService.PrimaryPointer = m_lanraTixInteractor;

            // The object click is skipped when the press began over UI or PC UI is active, but
            // PointerClicked is still called in every case.
            if (!m_startedOverUI && !m_menusActiveService.IsPCUIActive)
            {
                m_selectHoverService.UserClickedObject(hitEventData);
            }
            m_pointerService.PointerClicked(m_lanraTixInteractor);
        }
    }
}
