/*
 * Holds the single current selection and the current hover targets for selectables and for plain
 * objects. It turns each change into paired exit and enter callbacks, both on the affected
 * Selectable components and through the service's own events. Callers pass input in through
 * SetSelection, SetSelectableHover, SetHoverObject and UserClickedObject. Each of these writes a
 * private-set property whose setter detects the change, keeps the old value as the previous one,
 * and then notifies. UserClickedObject is the path from clicks to selection, and it changes the
 * selection only while no blocker registered through BlockSelection remains.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Selection
{
    public class SelectHoverService : ISelectHoverService
    {
        private Selectable m_currentSelection;
        private Selectable m_previousSelection;

        public Selectable CurrentSelection
        {
            get => m_currentSelection;
            // The previous value is recorded and the new one stored before any callback runs, so
            // handlers already see the finished state. Deselect notifications go out before select
            // ones. The Unity bool checks skip null or destroyed components, but the service
            // events still fire, so OnDeselected receives null on the first selection and
            // OnSelected receives null when the selection is cleared.
            private set
            {
                if (m_currentSelection == value)
                {
                    return;
                }

                PreviousSelection = m_currentSelection;

                m_currentSelection = value;

                if (PreviousSelection)
                {
                    PreviousSelection.TriggerDeselected();
                }

                OnDeselected?.Invoke(PreviousSelection);


                if (m_currentSelection)
                {
                    m_currentSelection.TriggerSelected();
                }

                OnSelected?.Invoke(m_currentSelection);
            }
        }

        public Selectable PreviousSelection
        {
            get => m_previousSelection;
            private set
            {
                if (m_previousSelection == value)
                {
                    return;
                }

                m_previousSelection = value;
            }
        }

        public HitEventData LastSelectableClick
        {
            // There is no change check here: every click is stored and announced. A click on the
            // already selected Selectable also fires its TriggerClickedAgain.
            get => m_lastSelectableClick; private set
            {
                m_lastSelectableClick = value;

                OnSelectableClicked?.Invoke(m_lastSelectableClick);

                if (CurrentSelection == m_lastSelectableClick.TargetSelectable)
                {
                    CurrentSelection.TriggerClickedAgain();
                }
            }
        }
        public HitEventData CurrentSelectableHover
        {
            // Change is judged by TargetSelectable only, so a new hit on the same Selectable at
            // another point is dropped and the stored hit is not refreshed. Exit callbacks run
            // before enter callbacks, and the events fire even when one side has no Selectable.
            get => m_currentSelectableHover; private set
            {
                if (m_currentSelectableHover.TargetSelectable == value.TargetSelectable)
                {
                    return;
                }

                PreviousSelectableHover = m_currentSelectableHover;
                m_currentSelectableHover = value;

                if (PreviousSelectableHover.TargetSelectable)
                {
                    PreviousSelectableHover.TargetSelectable.TriggerHoverExit();
                }

                OnSelectableHoverExit?.Invoke(PreviousSelectableHover);

                if (m_currentSelectableHover.TargetSelectable)
                {
                    m_currentSelectableHover.TargetSelectable.TriggerHoverEnter();
                }

                OnSelectableHoverEnter?.Invoke(m_currentSelectableHover);
            }
        }


        public HitEventData PreviousSelectableHover
        {
            get => m_previousSelectableHover;
            private set
            {
                if (m_previousSelectableHover.TargetSelectable == value.TargetSelectable)
                {
                    return;
                }

                m_previousSelectableHover = value;
            }
        }


        public HitEventData LastObjectClick
        {
            get => m_lastObjectClick; private set
            {
                m_lastObjectClick = value;

                OnObjectClicked?.Invoke(m_lastObjectClick);
            }
        }


        public HitEventData PreviousObjectHover
        {
            get => m_previousObjectHover;
            private set
            {
                if (m_previousObjectHover.TargetObject == value.TargetObject)
                {
                    return;
                }

                m_previousObjectHover = value;
            }
        }

        public HitEventData CurrentObjectHover
        {
            // Works like CurrentSelectableHover but is keyed on TargetObject. It only raises
            // service events and notifies no Selectable.
            get => m_currentObjectHover; private set
            {
                if (m_currentObjectHover.TargetObject == value.TargetObject)
                {
                    return;
                }

                PreviousObjectHover = m_currentObjectHover;
                m_currentObjectHover = value;

                OnObjectHoverExit?.Invoke(PreviousObjectHover);
                OnObjectHoverEnter?.Invoke(m_currentObjectHover);
            }
        }

        public event Action<Selectable> OnSelected;
        public event Action<Selectable> OnDeselected;

        public event Action<HitEventData> OnSelectableClicked;
        public event Action<HitEventData> SelectableClickedAgain;

        public event Action<HitEventData> OnSelectableHoverEnter;
        public event Action<HitEventData> OnSelectableHoverExit;

        public event Action<HitEventData> OnObjectClicked;
        public event Action<HitEventData> OnObjectHoverEnter;
        public event Action<HitEventData> OnObjectHoverExit;

        private HitEventData m_lastSelectableClick = new HitEventData();

        private HitEventData m_currentSelectableHover = new HitEventData();
        private HitEventData m_previousSelectableHover = new HitEventData();

        private HitEventData m_lastObjectClick = new HitEventData();

        private HitEventData m_previousObjectHover = new HitEventData();
        private HitEventData m_currentObjectHover = new HitEventData();

        /// <summary>
        /// Blockers of click-driven selection, each held at most once. SetSelection ignores this
        /// list, so only UserClickedObject is gated by it.
        /// </summary>
        private List<object> m_blockSelectionSubscribers = new List<object>();


        /// <summary>
        /// Clearing through the property runs the normal deselect callbacks on the old selection.
        /// </summary>
        public void Reset()
        {
            CurrentSelection = null;
            m_blockSelectionSubscribers.Clear();
        }

        public void SetSelection(Selectable selectable)
        {
            CurrentSelection = selectable;
        }

        public void SetSelectableHover(HitEventData hitEventData)
        {
            CurrentSelectableHover = hitEventData;
        }

        public void SetHoverObject(HitEventData hitEventData)
        {
            CurrentObjectHover = hitEventData;
        }

        public void BlockSelection(object blocker)
        {
            if (!m_blockSelectionSubscribers.Contains(blocker))
            {
                m_blockSelectionSubscribers.Add(blocker);
            }
        }

        public void EnableSelection(object blocker)
        {
            if (m_blockSelectionSubscribers.Contains(blocker))
            {
                m_blockSelectionSubscribers.Remove(blocker);
            }
        }

        /// <summary>
        /// For a click on the current selection, OnObjectClicked, OnSelectableClicked, the
        /// Selectable's TriggerClickedAgain and SelectableClickedAgain fire in that order. The
        /// early return then leaves the selection as it is, even when nothing blocks selection.
        /// </summary>
        public void UserClickedObject(HitEventData hitEventData)
        {
            LastObjectClick = hitEventData;
            if (hitEventData.TargetSelectable != null)
            {
                LastSelectableClick = hitEventData;
                if (hitEventData.TargetSelectable == CurrentSelection)
                {
                    SelectableClickedAgain?.Invoke(hitEventData);
                    return;
                }
            }

            // When this list is empty, a click on an object with no Selectable clears the
            // selection, because TargetSelectable is null. When blockers are present, the click
            // events above have still fired.
            if (m_blockSelectionSubscribers.Count == 0)
            {
                SetSelection(hitEventData.TargetSelectable);
            }
        }
    }
}
