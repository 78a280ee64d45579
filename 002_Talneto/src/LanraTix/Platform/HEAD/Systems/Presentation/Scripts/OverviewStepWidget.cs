/*
 * Represents one presentation room state in the overview list. It holds both a step button and a
 * chapter button and shows only the one that matches the room state. Each enable, and each
 * StepSelected and StepUpdated event, rebuilds its title, chapter flag, completion and selection
 * state from RoomState through ValidateStep. Property setters write through to both buttons, and
 * OnValidate replays the serialized fields through them so inspector edits show at once. Clicking
 * either button asks the service to load the room state. The collapse button flips IsCollapsed,
 * which asks the parent OverviewPanel to hide or show the following steps.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.Settings;
using NaughtyAttributes;
using UnityEngine;

namespace Talneto.LanraTix.Platform.HEAD.Systems.Presentation.Scripts
{
    public class OverviewStepWidget : MonoBehaviour
    {
        [Header("Settings")]
        [SerializeField] private OverviewButtonState m_buttonState;
        [SerializeField] private string m_stepTitle;
        [SerializeField] private bool m_isChapter;
        [SerializeField] private bool m_stepCompleted;
        [ShowIf("m_isChapter")]
        [SerializeField] private bool m_isCollapsed;

        [Header("UI References")]
        public OverviewStepButton StepButton;
        public OverviewChapterButton ChapterButton;

        [Header("Info")]
        public PresentationRoomState RoomState;

        private IPresentationSetupService m_presentationService;
        private RuntimeVariableSettings m_settings;

        public OverviewButtonState ButtonState
        {
            get { return m_buttonState; }
            set
            {
                m_buttonState = value;
                SetButtonState();
            }
        }

        public bool IsChapter
        {
            get { return m_isChapter; }
            set
            {
                m_isChapter = value;

                StepButton.gameObject.SetActive(!value);
                ChapterButton.gameObject.SetActive(value);
            }
        }

        public string StepTitle
        {
            get { return m_stepTitle; }
            set
            {
                m_stepTitle = value;
                StepButton.TitleText.text = value;
                ChapterButton.TitleText.text = value;
            }
        }

        public bool StepCompleted
        {
            get { return m_stepCompleted; }
            set
            {
                // Without a room state nothing changes, not even the stored flag; this happens in
                // OnValidate for a widget that has not been bound.
                if (RoomState == null)
                {
                    return;
                }

                m_stepCompleted = value;
                // Writes through to the shared room state, so completion set here also changes
                // what the service holds.
                RoomState.IsCompleted = value;

                StepButton.CheckmarkIcon.gameObject.SetActive(value);
                ChapterButton.CheckmarkIcon.gameObject.SetActive(value);
            }
        }

        public bool IsCollapsed
        {
            get { return m_isCollapsed; }
            set
            {
                m_isCollapsed = value;
                ChapterButton.SetCollapseToggle(value);
                // Outside an OverviewPanel, such as when editing the prefab alone, only the icon
                // turns.
                GetComponentInParent<OverviewPanel>()?.CollapseChapter(transform, value);
            }
        }

        private void OnValidate()
        {
            // Runs in the editor on inspector changes; each setter pushes the stored value to both
            // buttons.
            ButtonState = m_buttonState;
            IsChapter = m_isChapter;
            StepCompleted = m_stepCompleted;
            StepTitle = m_stepTitle;
            IsCollapsed = m_isCollapsed;
        }

        private void Awake()
        {
            m_presentationService = ServiceContainer.Instance.GetService<IPresentationSetupService>();
            m_settings = ServiceContainer.Instance.GetService<RuntimeVariableSettings>();
        }

        private void OnEnable()
        {
            m_presentationService.StepSelected += OnStepSelected;
            m_presentationService.StepUpdated += OnStepUpdated;

            // Listeners are added on every enable and removed in OnDisable, so re-enabling does
            // not stack duplicate click handlers.
            StepButton.SelectButton.onClick.AddListener(LoadRoomState);
            ChapterButton.SelectButton.onClick.AddListener(LoadRoomState);
            ChapterButton.collapseButton.onClick.AddListener(ToggleCollapse);

            ValidateStep();
        }

        private void OnDisable()
        {
            if (m_presentationService != null)
            {
                m_presentationService.StepSelected -= OnStepSelected;
                m_presentationService.StepUpdated -= OnStepUpdated;
            }

            // RemoveAllListeners clears only listeners added from code, not ones set up in the
            // inspector.
            StepButton.SelectButton.onClick.RemoveAllListeners();
            ChapterButton.SelectButton.onClick.RemoveAllListeners();
            ChapterButton.collapseButton.onClick.RemoveAllListeners();
        }

        public void SetRoomState(PresentationRoomState roomState)
        {
            // Only stores the reference; the display updates on the next ValidateStep.
            RoomState = roomState;
        }

        private void OnStepSelected(PresentationRoomState roomState)
        {
            ValidateStep();
        }

        private void OnStepUpdated(PresentationRoomState roomState)
        {
            ValidateStep();
        }

        /// <summary>
        /// Validates the current step this button is linked to.
        /// </summary>
        private void ValidateStep()
        {
            // Nothing to show before SetRoomState binds the widget.
            if (RoomState == null || m_presentationService == null)
            {
                return;
            }

            IsChapter = RoomState.IsChapter;
            StepCompleted = RoomState.IsCompleted;

            // SET & APPEND TITLE TO STEP NUMBER
            StepTitle = RoomState.StepNumber_MultilevelFormat + " - ";

            if (string.IsNullOrEmpty(RoomState.StepTitle))
            {
                StepTitle += IsChapter ? "Chapter" : "Step";
            }
            else
            {
                StepTitle += RoomState.StepTitle;
            }

            StepButton.gameObject.SetActive(!RoomState.IsChapter);
            ChapterButton.gameObject.SetActive(RoomState.IsChapter);

            SetSelection();
        }

        private void SetSelection()
        {
            // Matches against the service's current selection; every other widget goes through
            // DeselectStep.
            if (m_presentationService?.SelectedRoomState == RoomState)
            {
                SelectStep();
                return;
            }

            DeselectStep();
        }

        public void SelectStep()
        {
            ButtonState = OverviewButtonState.Selected;
        }

        public void DeselectStep()
        {
            // Leaving the selected state marks the step completed, so a step counts as done once
            // the selection moves on from it.
            if (ButtonState == OverviewButtonState.Selected)
            {
                StepCompleted = true;
            }

            // With DisableFutureSteps on, steps never completed stay disabled; e.g. step 3 of 5,
            // selected and then left, becomes Normal, while untouched step 5 becomes Disabled.
            // With the setting off, every unselected step is Normal.
            ButtonState = StepCompleted || !m_settings.DisableFutureSteps ?
                OverviewButtonState.Normal :
                OverviewButtonState.Disabled;
        }

        private void LoadRoomState()
        {
            m_presentationService.LoadRoomState(RoomState);
        }

        private void ToggleCollapse()
        {
            IsCollapsed = !m_isCollapsed;
        }

        private void SetButtonState()
        {
            // Each state is applied to both buttons because either may be the visible one; any
            // other value leaves the buttons unchanged.
            switch (m_buttonState)
            {
                default:
                    break;

                case OverviewButtonState.Normal:
                    StepButton.SetStepState(StepButton.NormalState);
                    ChapterButton.SetStepState(ChapterButton.NormalState);
                    break;

                case OverviewButtonState.Selected:
                    StepButton.SetStepState(StepButton.SelectedState);
                    ChapterButton.SetStepState(ChapterButton.SelectedState);
                    break;

                case OverviewButtonState.Disabled:
                    StepButton.SetStepState(StepButton.DisabledState);
                    ChapterButton.SetStepState(ChapterButton.DisabledState);
                    break;
            }
        }
    }
}
