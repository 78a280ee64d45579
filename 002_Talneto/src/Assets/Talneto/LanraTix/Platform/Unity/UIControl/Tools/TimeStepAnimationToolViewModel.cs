/*
 * View model for a time-step animation tool item that holds playback state: the playing flag,
 * direction, looping, speed, time, and target and animation ids. Each property setter stores the
 * value and raises PropertyChanged only when it differs from the current one. ResetToDefaults
 * restores the base defaults and then this state. All constructor arguments go straight to
 * ItemViewModel.
 */
using System;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Settings;


namespace Assets.Talneto.LanraTix.Platform.Unity.UIControl.Tools
{
    [Serializable]
    public class TimeStepAnimationToolViewModel : ItemViewModel<Item>
    {
        /// <summary>
        /// Adds nothing to Item beyond forwarding the id; the constructor requires this subtype.
        /// </summary>
        public class TimeStepAnimationToolItem : Item
        {
            public TimeStepAnimationToolItem(ItemId id) : base(id)
            {
            }
        }

        public TimeStepAnimationToolViewModel(TimeStepAnimationToolItem item, IScalingService scalingService, IDisplayService displayService, IProjectService projectService, IUnitSystemService unitSystemService, DefaultVisibilitySettings visiblity, IColorSetService colorSetService, IUnityThreadHelperService threadHelper, ICommandBusWithSync commandBusWithSync) : base(item, scalingService, displayService, projectService, unitSystemService, visiblity, colorSetService, threadHelper, commandBusWithSync)
        {
        }


        #region Properties

        public override void ResetToDefaults()
        {
            // Base defaults are restored first, and then the fields are written directly,
            // bypassing the setters, so no PropertyChanged is raised for these values.
            base.ResetToDefaults();

            m_isPlaying = false;
            m_isPlayingForwards = true;
            m_isLooping = false;
            m_playBackSpeed = 3;
            m_playBackTime = 0;
            // Reset gives empty strings, while a freshly built view model holds null here, so the
            // two states compare differently.
            m_playerTargetId = string.Empty;
            m_playerAnimationId = string.Empty;
        }

        private bool m_isPlaying;
        private bool m_isPlayingForwards = true;
        private bool m_isLooping;
        /// <summary>
        /// The default speed of 3 matches the value set in ResetToDefaults.
        /// </summary>
        private float m_playBackSpeed = 3;
        private float m_playBackTime;
        private string m_playerTargetId;
        private string m_playerAnimationId;

        public bool IsPlaying
        {
            get { return m_isPlaying; }
            set
            {
                if (value == m_isPlaying)
                    return;
                m_isPlaying = value;
                OnPropertyChanged(nameof(IsPlaying));
            }
        }
        public bool IsPlayingForwards
        {
            get { return m_isPlayingForwards; }
            set
            {
                if (value == m_isPlayingForwards)
                    return;
                m_isPlayingForwards = value;
                OnPropertyChanged(nameof(IsPlayingForwards));
            }
        }

        public bool IsLooping
        {
            get { return m_isLooping; }
            set
            {
                if (value == m_isLooping)
                    return;
                m_isLooping = value;
                OnPropertyChanged(nameof(IsLooping));
            }
        }

        public float PlayBackSpeed
        {
            get { return m_playBackSpeed; }
            set
            {
                // Floats are compared exactly: with speed 3, assigning 3 raises nothing, while
                // assigning 3.0001 raises PropertyChanged.
                if (value == m_playBackSpeed)
                    return;
                m_playBackSpeed = value;
                OnPropertyChanged(nameof(PlayBackSpeed));
            }
        }

        public float PlayBackTime
        {
            get { return m_playBackTime; }
            set
            {
                // A continuously advancing time raises an event on each change.
                if (value == m_playBackTime)
                    return;
                m_playBackTime = value;
                OnPropertyChanged(nameof(PlayBackTime));
            }
        }

        public string PlayerTargetId
        {
            get { return m_playerTargetId; }
            set
            {
                // String == compares contents, so the same text raises nothing, while a change
                // from null to empty or back does raise an event.
                if (value == m_playerTargetId)
                    return;
                m_playerTargetId = value;
                OnPropertyChanged(nameof(PlayerTargetId));
            }
        }

        public string PlayerAnimationId
        {
            get { return m_playerAnimationId; }
            set
            {
                if (value == m_playerAnimationId)
                    return;
                m_playerAnimationId = value;
                OnPropertyChanged(nameof(PlayerAnimationId));
            }
        }
        #endregion
    }
}
