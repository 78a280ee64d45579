/*
 * Turns editor mouse clicks into selection. A press and release that stays within
 * MaxMoveDistanceForTap pixels and is not over UI counts as a tap. A tap raycasts into the scene
 * and hands the hit's Selectable, or null for a miss, to the selection service. The component
 * disables itself outside the editor in Start, and ProcessInput runs from OnGUI, tracking press
 * time, start position and whether the pointer has wandered too far. Hold time decides between the
 * tap and long-tap handlers.
 */
using Talneto.LanraTix.Platform.Unity.ARRooms.Networking;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Controls
{
    public class MouseSelectionHandler : MonoBehaviour
    {
        [Header("Settings")]
        public float LongTapHoldDuration = 1f;

        public float MaxMoveDistanceForTap = 30f;

        private bool IsEditor
        {
            get { return UnityEngine.Application.isEditor; }
        }

        [Inject] private ISelectHoverService m_selectionService;
    
        // Determines if the touch is held longer than LongTapHoldDuration seconds on the same position without moving
        private float m_holdDuration;
        private float m_startHoldTime;
        private Vector2 m_startHoldPosition;
        private bool m_isTouched;

        private bool m_isValidTap;

        private void Awake()
        {
            // Global physics setting: from here on, raycasts also hit mesh faces seen from behind.
            Physics.queriesHitBackfaces = true;
        }

        private void Start()
        {
            // Outside the editor the component stays disabled, so OnGUI never runs there.
            enabled = IsEditor;
        }

        private void OnGUI()
        {
            ProcessInput();
        }

        private void ProcessInput()
        {
            if (TouchControllerMouse.IsOnUI)
                return;

            if (!m_isTouched && Input.GetMouseButtonDown(0))
            {
                m_isTouched = true;
                m_startHoldTime = Time.time;
                m_startHoldPosition = Input.mousePosition;
                m_isValidTap = true;
            }

            if (m_isTouched)
            {
                if (Input.GetMouseButtonUp(0))
                {
                    m_isTouched = false;

                    if (!m_isValidTap)
                        return;

                    if (TouchControllerMouse.IsOnUI)
                        return;
                
                    // m_holdDuration is only updated at the end of each pass, so at release it
                    // holds the time measured on the previous pass. With the default 1 s, a 1.2 s
                    // hold picks OnLongTap.
                    if (m_holdDuration > LongTapHoldDuration)
                        OnLongTap();
                    else
                        OnTap();
                }
            }

            // Check to make sure we haven't moved or dragged the touch since the initial touch
            if (m_isTouched &&
                Vector2.Distance(m_startHoldPosition, Input.mousePosition) > MaxMoveDistanceForTap)
            {
                m_isValidTap = false;
            }

            // Check the amount of time the touch is held on the same position without moving.
            m_holdDuration = Time.time - m_startHoldTime;
        }

        private void OnTap()
        {
            if (!Physics.Raycast(TouchControllerMouse.GetRayFromMousePosition(), out var hit))
            {
                m_selectionService.SetSelection(null);
                return;
            }

            var hitGameObject = hit.collider.gameObject;
            // Colliders on the layer named UI block selection without clearing the current one.
            if (LayerMask.LayerToName(hitGameObject.layer) == "UI")
                return;

            m_selectionService.SetSelection(Selectable.GetSelectable(hitGameObject));
        }

        private void OnLongTap()
        {
            // Not used   
        }
    }
}
