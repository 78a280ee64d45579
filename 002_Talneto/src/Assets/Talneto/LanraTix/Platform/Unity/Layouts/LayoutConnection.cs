/*
 * Snaps the window under Parent into trigger colliders tagged "WindowSlot" that carry a
 * LayoutSlot. Awake registers the component with IRoomLayoutService and subscribes to window
 * visibility, window attachment, layout changes and manipulation start and end. The trigger
 * callbacks keep LayoutSlot pointing at the free slot the window is touching. Starting a
 * manipulation pulls the window out of its slot, and ending one tweens it onto the recorded slot.
 * Slots are used only while the window is not attached to an object.
 */
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Layouts;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;
using DG.Tweening;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using Zenject;

namespace Assets.Talneto.LanraTix.Platform.Unity.Layouts
{
    public class LayoutConnection : MonoBehaviour
    {
        [Inject]
        void Construct(IRoomLayoutService roomLayoutService)
        {
            // Awake reads this service, so injection must have run before Awake.
            m_roomLayoutService = roomLayoutService;
        }

        void Awake()
        {
            // With this flag false, the first free slot the window touches is snapped to at once
            // (see OnTriggerEnter).
            m_initIsDone = false;

            m_roomLayoutService.LayoutConnections.Add(this);

            // Parent must be assigned in the inspector and must carry a HoloWindow, because
            // ConnectEvents and CanUseLayoutSlots read m_holoWindow.
            m_holoWindow = Parent.GetComponent<HoloWindow>();

            ConnectEvents();
        }

        void OnDestroy()
        {
            // Each subscription made in ConnectEvents is removed here, with the same handlers.
            m_holoWindow.VisibilityHandler.OnVisibilityChanged -= OnToggled;
            m_holoWindow.AttachHandler.OnAttachedChanged -= OnAttachedToObject;

            m_roomLayoutService.LayoutChanged -= OnLayoutChanged;

            m_manipulationMediator.ObjectManipulationStarted -= OnDrag;
            m_manipulationMediator.ObjectManipulationStarted -= ShowOutlines;

            m_manipulationMediator.ObjectManipulationEnded -= OnRelease;
            m_manipulationMediator.ObjectManipulationEnded -= HideOutlines;
        }

        private void OnTriggerEnter(Collider other)
        {
            if (CanUseLayoutSlots && other.gameObject.CompareTag("WindowSlot"))
            {
                LayoutSlot = other.gameObject.GetComponent<LayoutSlot>();

                // An occupied slot is rejected by clearing LayoutSlot, so a later release does not
                // snap onto it.
                if (!LayoutSlot.IsOccupied)
                {
                    LayoutSlot.SetContent(true);

                    // Hover feedback is shown only while the window is being manipulated.
                    if (m_isDragging)
                        LayoutSlot.OnHover();
                }
                else
                    LayoutSlot = null;

                // After a layout change, the next slot entered is snapped to immediately instead
                // of waiting for a release.
                if (m_layoutChanged)
                {
                    ConnectToSlot();
                    m_layoutChanged = false;
                }
            }

            // This is the initial placement. It runs at most once because m_initIsDone then stays
            // true, and RemoveFromSlot also sets the flag, so a drag that happens first cancels
            // the automatic snap.
            if (LayoutSlot != null && !m_initIsDone)
            {
                ConnectToSlot();

                m_roomLayoutService.LayoutHelper.HideOutlines();

                m_initIsDone = true;
            }
        }

        private void OnTriggerExit(Collider other)
        {
            // Leaving any WindowSlot collider clears the current slot, whichever slot was exited.
            if (other.gameObject.CompareTag("WindowSlot"))
            {
                if (LayoutSlot != null)
                {
                    LayoutSlot.SetContent(false);

                    if (m_isDragging && CanUseLayoutSlots)
                        LayoutSlot.OnHoverExit();

                    LayoutSlot = null;
                }
            }
        }

        void ConnectEvents()
        {
            m_holoWindow.VisibilityHandler.OnVisibilityChanged += OnToggled;
            m_holoWindow.AttachHandler.OnAttachedChanged += OnAttachedToObject;

            m_roomLayoutService.LayoutChanged += OnLayoutChanged;

            m_manipulationMediator.ObjectManipulationStarted += OnDrag;
            // C# multicast delegates run handlers in subscription order, so on start OnDrag runs
            // before ShowOutlines, and on end OnRelease runs before HideOutlines.
            m_manipulationMediator.ObjectManipulationStarted += ShowOutlines;

            m_manipulationMediator.ObjectManipulationEnded += OnRelease;
            m_manipulationMediator.ObjectManipulationEnded += HideOutlines;
        }

        void OnAttachedToObject(Selectable selectable)
        {
            if (selectable != null)
            {
                // When the window is attached to a non-null object, it leaves its slot with no
                // hover feedback and keeps its current scale.
                RemoveFromSlot(false, false);

                LayoutSlot = null;
            }
        }

        void ShowOutlines()
        {
            if (CanUseLayoutSlots == false)
                return;

            m_roomLayoutService.LayoutHelper?.ShowOutlines();
        }

        void HideOutlines()
        {
            if (CanUseLayoutSlots == false)
                return;

            m_roomLayoutService.LayoutHelper?.HideOutlines();
        }

        void OnPanWithFinger(bool moving)
        {
            if (moving)
                OnDrag();

            if (!moving)
                OnRelease();

            if (m_roomLayoutService.LayoutHelper != null)
            {
                if (CanUseLayoutSlots == false)
                    return;

                if (moving)
                    m_roomLayoutService.LayoutHelper.ShowOutlines();

                if (!moving)
                    m_roomLayoutService.LayoutHelper.HideOutlines();
            }
        }

        void OnDrag()
        {
            m_isDragging = true;

            // Passing true shows hover feedback on the slot being left and tweens the window back
            // to m_defaultScale.
            RemoveFromSlot(true);
        }

        void OnRelease()
        {
            m_isDragging = false;

            // The window snaps to whichever slot the triggers last recorded; if LayoutSlot is
            // null, it stays where it was dropped.
            ConnectToSlot();
        }

        void ConnectToSlot()
        {
            if (LayoutSlot != null)
            {
                LayoutSlot.SetContent(true);
                AnimateWindow();
            }
        }

        void RemoveFromSlot(bool isVisible, bool resetScale = true)
        {
            if (m_initIsDone == false)
                m_initIsDone = true;

            if (LayoutSlot != null)
            {
                // This runs only when LayoutSlot is set; with no slot, nothing is reset and no
                // scale tween starts.
                LayoutSlot.ResetSlot();

                if (isVisible)
                    LayoutSlot.OnHover();

                // Any running scale tween is stopped first so that two DOScale tweens do not drive
                // the same transform at once.
                if (m_tweenScale != null && m_tweenScale.active)
                    m_tweenScale.Kill();

                if (resetScale)
                    m_tweenScale = Parent.DOScale(m_defaultScale, .2f);
            }
        }

        void OnLayoutChanged(int index)
        {
            // The layout index is not used. The slot is forgotten and the flag is raised for
            // OnTriggerEnter to consume.
            LayoutSlot = null;

            m_layoutChanged = true;
        }

        void OnToggled(bool toggled)
        {
            if (toggled == false)
            {
                // A hidden window gives up its slot and returns to default scale.
                RemoveFromSlot(false);
            }

            if (toggled)
            {
                // If the slot was filled while the window was hidden, the window is pushed 0.2
                // units back along its own forward axis in world space and the slot is dropped.
                if (LayoutSlot != null && LayoutSlot.IsOccupied)
                {
                    Parent.Translate(Parent.forward * -0.2f, Space.World);
                    LayoutSlot = null;
                }

                if (LayoutSlot != null && !LayoutSlot.IsOccupied)
                {
                    AnimateWindow();
                }
            }
        }

        public void AnimateWindow()
        {
            // m_defaultScale is refreshed here on every call, taking the 3D or 2D size according
            // to the window's current mode.
            m_defaultScale = m_holoWindow.Is3D ? TransformSettings.HolowindowSize3D : TransformSettings.HolowindowSize2D;

            // All three tweens are stopped before new ones start, so a repeated snap replaces the
            // old animation instead of stacking on it.
            if (m_tweenMove != null && m_tweenMove.active)
                m_tweenMove.Kill();

            if (m_tweenRotate != null && m_tweenRotate.active)
                m_tweenRotate.Kill();

            if (m_tweenScale != null && m_tweenScale.active)
                m_tweenScale.Kill();

            // The move and rotate targets are the slot's local values, so they line up with the
            // slot only when Parent and the slot share the same parent space.
            m_tweenMove = Parent.DOLocalMove(LayoutSlot.transform.localPosition, .2f);
            m_tweenRotate = Parent.DOLocalRotateQuaternion(LayoutSlot.transform.localRotation, .2f);

            // Only the slot's x scale is used. A slot with localScale.x of 0.5 halves the default
            // size on every axis.
            var newSize = m_defaultScale * LayoutSlot.transform.localScale.x;
            m_tweenScale = Parent.DOScale(newSize, .2f);
        }

        public LayoutSlot LayoutSlot { get; set; }
        public Transform Parent;

        /// <summary>
        /// Attaching the window to an object turns off every slot behaviour gated on this property.
        /// </summary>
        public bool CanUseLayoutSlots => m_holoWindow.AttachHandler.IsAttached == false;

        [SerializeField]
        ManipulationMediator m_manipulationMediator;

        Vector3 m_defaultScale;
        HoloWindow m_holoWindow;

        bool m_initIsDone;
        bool m_isDragging;
        IRoomLayoutService m_roomLayoutService;
        Tween m_tweenMove;
        Tween m_tweenRotate;
        Tween m_tweenScale;
        bool m_layoutChanged;
    }
}
