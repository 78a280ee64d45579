/*
 * Drives the overview list of presentation steps. It builds one OverviewStepWidget per room state
 * under StepsParent when the setup service reports that room states are ready, and destroys the
 * widgets when the states are cleared. It also opens and closes the panel. Opening the panel, and
 * every StepSelected event while it is open, rebuilds the layout and scrolls the list to the
 * selected step. Scrolling and chapter collapsing both rely on widget sibling order matching room
 * state order. OverviewIsOpen is the one open flag, and any role change forces it closed.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using DG.Tweening;
using NaughtyAttributes;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    public class OverviewPanel : MonoBehaviour
    {
        [Header("Prefab References")]
        public OverviewStepWidget OverviewStepWidget;

        [Header("Settings")]
        public float MoveToSelectionPadding = 30;
        public float AnimDuration = 0.5f;
        public Ease AnimEase = Ease.OutQuint;

        [Header("UI References")]
        public Transform StepsParent;
        public GameObject Panel;
        public ScrollRect StepsScrollRect;

        private IPresentationSetupService m_presentationService;

        public bool OverviewIsOpen { get; private set; }

        private void Awake()
        {
            m_presentationService = ServiceContainer.Instance.GetService<IPresentationSetupService>();
            m_presentationService.RoomStatesInitialized += InitializeWidgets;
            m_presentationService.RoomStatesCleared += OnRoomStatesCleared;
            m_presentationService.PresentationRoleChanged += OnRoleChange;
            m_presentationService.StepSelected += SetPanel;

            // The initialized event may have fired before this component woke, so the widgets are
            // built here instead of waiting for that event.
            if (m_presentationService.IsRoomStatesInitialized)
            {
                InitializeWidgets();
            }
        }

        private void OnDestroy()
        {
            m_presentationService.RoomStatesInitialized -= InitializeWidgets;
            m_presentationService.RoomStatesCleared -= OnRoomStatesCleared;
            m_presentationService.PresentationRoleChanged -= OnRoleChange;
            m_presentationService.StepSelected -= SetPanel;
        }

        private void OnEnable()
        {
            // Awake has already fetched the service; while OverviewIsOpen is false this only hides
            // Panel.
            SetPanel(m_presentationService.SelectedRoomState);
        }

        /// <summary>
        /// Toggles the open state of the overview panel.
        /// </summary>
        public void ToggleOverviewPanel()
        {
            OverviewIsOpen = !OverviewIsOpen;
            SetPanel(m_presentationService.SelectedRoomState);
        }

        private void SetPanel(PresentationRoomState roomstate)
        {
            // A null selection leaves Panel as it is, even when OverviewIsOpen has just been
            // toggled.
            if (roomstate == null)
            {
                return;
            }

            Panel.SetActive(OverviewIsOpen);

            if (OverviewIsOpen)
            {
                // Forces the child layout to compute now, so the scroll target positions reflect a
                // panel that may only just have been activated.
                LayoutRebuilder.ForceRebuildLayoutImmediate(StepsParent.GetComponent<RectTransform>());
                GoToSelection(roomstate);
            }
        }

        private void GoToSelection(PresentationRoomState roomState)
        {
            if (roomState == null)
            {
                return;
            }

            // First and last steps snap to the scroll ends instead of targeting a child; e.g. with
            // 5 room states, StepIndex 4 scrolls to the bottom, 0 to the top, and 2 scrolls to
            // child 2 with MoveToSelectionPadding.
            if (roomState.StepIndex == m_presentationService.RoomStates.Count - 1)
            {
                StepsScrollRect.GoToBottom(AnimDuration, AnimEase);
                return;
            }

            if (roomState.StepIndex == 0)
            {
                StepsScrollRect.GoToTop(AnimDuration, AnimEase);
                return;
            }

            // Relies on child index equalling StepIndex, which follows from LoadSavedSteps adding
            // widgets in RoomStates order.
            RectTransform selectedButton = StepsParent.GetChild(roomState.StepIndex).GetComponent<RectTransform>();
            StepsScrollRect.GoToSelection(selectedButton, MoveToSelectionPadding, AnimDuration, AnimEase);
        }

        private void OnRoleChange(PresentationRole role)
        {
            // A role change always closes the overview, whatever its previous state.
            OverviewIsOpen = false;
            SetPanel(m_presentationService.SelectedRoomState);

            // INITIALIZE WIDGETS IN CASE THE ROLE WAS CHANGED TO SPECTATOR
            // BEFORE THE OVERVIEW PANEL WAS INITIALIZED
            if (m_presentationService.IsSpectator)
            {
                InitializeWidgets();
            }
        }

        private void InitializeWidgets()
        {
            DestroyAllWidgets();
            LoadSavedSteps();
        }

        private void OnRoomStatesCleared()
        {
            DestroyAllWidgets();
        }

        private void LoadSavedSteps()
        {
            foreach (PresentationRoomState roomState in m_presentationService.RoomStates)
            {
                AddStep(roomState);
            }
        }

        private void AddStep(PresentationRoomState roomState)
        {
            OverviewStepWidget stepWidget = Instantiate(OverviewStepWidget, StepsParent);
            // Keeps the new widget last so list order follows RoomStates order. If the prefab is
            // active, its OnEnable has already run inside Instantiate before the room state was
            // set, so its display fills in on the next StepSelected or StepUpdated event or on
            // re-enable.
            stepWidget.transform.SetSiblingIndex(StepsParent.childCount - 1);
            stepWidget.SetRoomState(roomState);
        }

        public void CollapseChapter(Transform chapterObject, bool isCollapsed)
        {
            // Walks the siblings after the chapter until the next chapter; e.g. for children Ch1,
            // s1, s2, Ch2, s3, collapsing Ch1 hides s1 and s2 and stops at Ch2.
            for (int i = chapterObject.GetSiblingIndex() + 1; i < StepsParent.childCount; i++)
            {
                OverviewStepWidget widget = StepsParent.GetChild(i).GetComponent<OverviewStepWidget>();

                if (widget.IsChapter)
                {
                    return;
                }

                widget.gameObject.SetActive(!isCollapsed);
            }
        }

        private void DestroyAllWidgets()
        {
            // Includes inactive children, so steps hidden under a collapsed chapter are removed
            // too; Unity destroys them at the end of the frame.
            foreach (OverviewStepWidget stepWidget in StepsParent.GetComponentsInChildren<OverviewStepWidget>(true))
            {
                Destroy(stepWidget.gameObject);
            }
        }

        /// <summary>
        /// Inspector button that clears completion on each widget's room state and on the widget
        /// itself, which also hides its checkmarks.
        /// </summary>
        [Button]
        public void ResetCompletedSteps() {
            foreach (Transform child in StepsParent) {
                OverviewStepWidget stepWidget = child.GetComponent<OverviewStepWidget>();

                if (stepWidget != null) {
                    stepWidget.RoomState.IsCompleted = false;
                    stepWidget.StepCompleted = false;
                }
            }
        }
    }
}
