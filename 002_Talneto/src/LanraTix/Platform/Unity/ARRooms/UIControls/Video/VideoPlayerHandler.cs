/*
 * Keeps a video in a shared window playing in step across networked participants, with one owner
 * as the time reference. The owner sends its normalized position every sync interval through the
 * generic command service. Other clients store that position as TargetNormalizedTime, adding the
 * measured network delay, and then either seek straight to it or change playback speed to close
 * the gap. Play, pause, loop and slider-grab changes go through the base class's SendValue, and
 * seeking with the slider first takes ownership so the seeker becomes the new reference. Events
 * report play, loop, volume and control-lock changes to the control bar.
 */
using Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Photon;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.Video
{
    public class VideoPlayerHandler : PhotonViewControlsManager
    {
        #region VariableDeclarations
        [SerializeField] private Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem.Video2DContainer m_container;
        [SerializeField] private TMP_Text m_syncDebugText;

        /// <summary>
        /// Matches the arguments passed to SendData for cmdSetVideoTime: content id, normalized
        /// time, server timestamp and immediate flag.
        /// </summary>
        public delegate void ChangePlayTimeDelegate(string contentID, float time, int serverTimestamp, bool setImmidiate);
        string cmdSetVideoTime = "CmdVideoTime";

        public event Action<float> OnPlaybackChanged;
        public event Action<bool> OnLockControls;
        public event Action<float> OnVolumeChanged;
        public event Action<bool> OnPlayChanged;
        public event Action<bool> OnLoopChanged;

        /// <summary>
        /// Divided by ClipLength, so a 30 s position in a 120 s clip gives 0.25.
        /// </summary>
        public float CurrentNormalizedTime => m_container.ActiveController.Time / ClipLength;
        public float LastSliderValue { get; private set; }
        /// <summary>
        /// The 0.001 floor keeps CurrentNormalizedTime and the latency calculation from dividing by
        /// zero before a clip has a length.
        /// </summary>
        public float ClipLength => Mathf.Max(m_container.ActiveController.Length, 0.001f);
        public float TimeLeft => ClipLength - m_container.ActiveController.Time;

        /// <summary>
        /// Set by the first FrameReady; Update does no syncing or looping before then.
        /// </summary>
        public bool IsFirstFrameReady { get; private set; }
        /// <summary>
        /// Cleared by each SetPlaybackTime and set again on the next FrameReady, so it marks
        /// whether a frame has arrived since the last seek.
        /// </summary>
        public bool IsFrameReady { get; private set; }

        public float VolumeLevel => m_container.ActiveController.AudioVolume;
        /// <summary>
        /// Starts true so a video plays as soon as its first frame is ready.
        /// </summary>
        public bool IsPlaying { get; private set; } = true;
        public bool IsLooping { get; private set; } = true;

        public bool SomeoneIsHoldingSlider { get; private set; }
        public float TargetNormalizedTime { get; private set; }

        private float m_syncInterval => m_runtimeSettings.VideoSyncTime;
        /// <summary>
        /// Gap in seconds, positive when behind the target; e.g. a target of 0.5 against a current
        /// 0.49 on a 100 s clip gives 1 s.
        /// </summary>
        private float m_syncTimeGap => (TargetNormalizedTime - CurrentNormalizedTime) * ClipLength;

        /// <summary>
        /// Only advanced on the owner, so once one interval has passed after Start a non-owner
        /// recomputes its catch-up speed every frame.
        /// </summary>
        private float m_lastSynced = 0;

        private IGenericCommandDataService m_dataService;
        private IUnityThreadHelperService m_threadHelper;

        private HoloWindow m_hw;

        /// <summary>
        /// Found lazily among the parents and cached; its ContentGuid tags outgoing times and
        /// filters incoming ones.
        /// </summary>
        private HoloWindow m_holoWindow
        {
            get
            {
                if (m_hw == null)
                {
                    m_hw = GetComponentInParent<HoloWindow>();
                }

                return m_hw;
            }
        }

        /// <summary>
        /// Kept so that the same delegate registered in AddListeners can be removed again.
        /// </summary>
        private Delegate _cmdSetVideoDelegate;
        #endregion

        #region MonoBehaviour Functions
        protected override void Awake()
        {
            base.Awake();

            m_dataService = Talneto.LanraTix.Platform.Core.Services.ServiceContainer.Instance.GetService<IGenericCommandDataService>();
            m_threadHelper = Talneto.LanraTix.Platform.Core.Services.ServiceContainer.Instance.GetService<IUnityThreadHelperService>();

            // The container's ActiveController must exist by Awake, because FrameReady is
            // subscribed on it here.
            AddListeners();
        }

        void OnEnable()
        {
            if (IsPlaying)
            {
                m_container.ActiveController.Play();
            }
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            RemoveListeners();
        }

        private void AddListeners()
        {
            m_container.ActiveController.FrameReady += OnFrameReady;
            _cmdSetVideoDelegate = new ChangePlayTimeDelegate(ReceiveTargetTime);
            m_dataService.RegisterHandler(cmdSetVideoTime, _cmdSetVideoDelegate);
        }

        private void RemoveListeners()
        {
            m_container.ActiveController.FrameReady -= OnFrameReady;
            m_dataService.RemoveHandler(cmdSetVideoTime, _cmdSetVideoDelegate);
        }

        protected override void Start()
        {
            base.Start();

            // Frame-ready events drive IsFrameReady, and the player's own looping and autoplay are
            // off because HandleLooping and OnFrameReady control them.
            m_container.ActiveController.SkipOnDrop = true;
            m_container.ActiveController.SendFrameReadyEvents = true;
            m_container.ActiveController.IsLooping = false;
            m_container.ActiveController.PlayOnAwake = false;

            m_lastSynced = Time.time;

            // A participant alone in the room takes ownership so that there is a time reference.
            if (global::Photon.Pun.PhotonNetwork.CurrentRoom.PlayerCount <= 1)
            {
                TakeOwnership();
            }
        }

        protected override void Update()
        {
            base.Update();

            if (!IsFirstFrameReady)
            {
                return;
            }

            HandleTimeSync();
            HandleLooping();
        }
        #endregion

        #region Override Functions
        public override void ManagerInitialized()
        {
            // Seeks to the last received target, which stays 0 if no time has arrived yet.
            SetPlaybackTime(TargetNormalizedTime);
        }
        #endregion

        #region Frame & Sync Handling
        private void OnFrameReady()
        {
            IsFrameReady = true;
            if (!IsFirstFrameReady)
            {
                IsFirstFrameReady = true;

                // The starting volume is applied on the first frame only.
                m_container.ActiveController.AudioVolume = 0.1f;
                // Starts the player if it should be playing but is not running yet.
                if (IsPlaying && !m_container.ActiveController.IsPlaying)
                {
                    m_container.ActiveController.Play();
                }
            }
        }

        private void HandleTimeSync()
        {
            if (m_lastSynced + m_syncInterval < Time.time)
            {
                if (isOwner)
                {
                    // The owner plays at normal speed, undoing any catch-up speed it had before
                    // taking ownership.
                    m_container.ActiveController.PlaybackSpeed = 1f;
                    m_lastSynced = Time.time;
                    // setImmediate is true while paused, so receivers jump to the paused frame
                    // rather than drifting toward it.
                    SendTargetTime(CurrentNormalizedTime, !IsPlaying);
                    m_syncDebugText?.SetText("Is Owner");
                }
                else if (!isOwner)
                {
                    CatchupWithTargetTime();
                }
            }
        }

        /// <summary>
        /// Allows video to catch up to owner video.
        /// </summary>
        private void CatchupWithTargetTime()
        { 
            // The speed is derived from the gap in seconds; the owner resets it to 1 at its next
            // sync.
            float speed = NetworkPlaybackSynchronizer.GetPlaybackSpeed(m_syncTimeGap);

            m_container.ActiveController.PlaybackSpeed = speed;

            m_syncDebugText?.SetText(m_syncTimeGap.ToString("F2") + " ms | " + speed.ToString("F1") + "x");
        }
        #endregion

        #region Slider
        public async void UserSetPlaybackSlider(float value)
        {
            // Moves under 0.01 of the clip are dropped, e.g. under 1 s on a 100 s clip, so a drag
            // does not send a seek for every tiny change.
            if (Mathf.Abs(LastSliderValue - value) < 0.01f)
            {
                return;
            }

            LastSliderValue = value;

            if (!isOwner)
            {
                //Take ownership if we are not the owner
                await TakeAndWaitForOwnership();
            }

            // Sent with setImmediate so receivers seek at once instead of catching up by speed.
            SendTargetTime(value, true);
        }

        private void SendTargetTime(float normalizedTime, bool setImmediate)
        {
            // Photon's ServerTimestamp is a shared millisecond clock; the receiver subtracts it to
            // measure transit delay.
            int serverTimestamp = global::Photon.Pun.PhotonNetwork.ServerTimestamp;
            string guid = m_holoWindow.ContentGuid.ToString();
            m_dataService.SendData(cmdSetVideoTime, guid, normalizedTime, serverTimestamp, setImmediate);
        }

        /// <summary>
        /// Receives the target playback time sent by the owner.
        /// </summary>
        public void ReceiveTargetTime(string contentID, float normalizedTime, int sentTimestamp, bool setImmediate)
        {
            // The work is queued on the thread helper, so Unity objects are touched from the
            // queued action rather than from the data service's callback.
            m_threadHelper.EnqueueLightAction(() =>
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so an action queued before destruction exits here.
                if (this == null)
                {
                    return;
                }

                if (m_holoWindow == null)
                {
                    return;
                }

                // All handlers share the command name, so times sent for other content are
                // ignored.
                if (contentID != m_holoWindow.ContentGuid.ToString())
                {
                    return;
                }

                //Calculate latency as a fraction of the clip length
                float latency = Mathf.Abs(global::Photon.Pun.PhotonNetwork.ServerTimestamp - sentTimestamp) / (ClipLength * 1000f);

                //Get matched total playback time and add the lagged ahead time
                TargetNormalizedTime = normalizedTime + latency;

                //Set immediate if off target playback time by more than 0.2sec 
                if (setImmediate && Math.Abs(m_syncTimeGap) > 0.2f)
                {
                    SetPlaybackTime(TargetNormalizedTime);
                }
            });
        }

        private void SetPlaybackTime(float value, bool isNormalized = true)
        {
            // Clearing the flag holds back looping checks and slider updates until a frame arrives
            // after the seek.
            IsFrameReady = false;
            // Normalized values are scaled by Length, otherwise value is taken as seconds; e.g.
            // 0.25 on a 120 s clip seeks to 30 s.
            m_container.ActiveController.Time = isNormalized ? (m_container.ActiveController.Length) * value : value;
        }
        #endregion

        #region PlayPause
        public async void SendPlayPauseToggled(bool enabled)
        {
            SendValue<bool>(TogglePlay, enabled, true);
        }

        public void TogglePlay(bool enabled)
        {
            // Repeated requests for the current state change nothing and raise no event.
            if (IsPlaying == enabled)
            {
                return;
            }

            IsPlaying = enabled;

            if (IsPlaying)
            {
                // Resuming within 0.2 s of the end restarts from 0.01 s rather than playing the
                // last fraction.
                if (TimeLeft < 0.2f)
                {
                    SetPlaybackTime(0.01f, false);
                }

                m_container.ActiveController.Play();
            }
            else
            {
                m_container.ActiveController.Pause();

                // A paused non-owner snaps to the owner's last known position so that paused views
                // match.
                if (!isOwner)
                {
                    SetPlaybackTime(TargetNormalizedTime);
                }
            }

            // Reports the player's actual state, not the requested flag.
            OnPlayChanged?.Invoke(m_container.ActiveController.IsPlaying);
        }
        #endregion

        #region Video Slider Grab
        public async void SendVideoSliderGrabbed()
        {
            SomeoneIsHoldingSlider = true;

            if (!isOwner)
            {
                await TakeAndWaitForOwnership();
            }

            SendValue<bool>(VideoSliderGrabbed, true, true);
        }

        public async void SendVideoSliderReleased()
        {
            SomeoneIsHoldingSlider = false;

            if (!isOwner)
            {
                await TakeAndWaitForOwnership();
            }

            SendValue<bool>(VideoSliderGrabbed, false, true);
        }

        public void VideoSliderGrabbed(bool isGrabbed)
        {
            SomeoneIsHoldingSlider = isGrabbed;

            // While anyone holds the slider the video is paused, but only non-owners are locked,
            // so whoever is dragging, having taken ownership, keeps control.
            if (SomeoneIsHoldingSlider)
            {
                m_container.ActiveController.Pause();

                if (!isOwner)
                {
                    OnLockControls?.Invoke(true);
                }
            }
            else if (!SomeoneIsHoldingSlider)
            {
                // On release, playback resumes only if it was playing, and the controls are
                // unlocked.
                if (IsPlaying)
                {
                    m_container.ActiveController.Play();
                }

                OnLockControls?.Invoke(false);
            }
        }
        #endregion

        #region Loop
        public async void SendLoopToggled(bool enabled)
        {
            SendValue<bool>(ToggleLoop, enabled, true);
        }

        public void ToggleLoop(bool enabled)
        {
            if (IsLooping == enabled)
            {
                return;
            }

            IsLooping = enabled;

            OnLoopChanged?.Invoke(enabled);
        }

        private void HandleLooping()
        {
            if (!IsPlaying)
            {
                return;
            }

            if (!IsFrameReady)
            {
                return;
            }

            // Within 0.1 s of the end, a non-looping video pauses through TogglePlay so
            // OnPlayChanged fires, and a looping video restarts from 0.01 s.
            if (TimeLeft < 0.1f)
            {
                if (!IsLooping)
                {
                    TogglePlay(false);
                    return;
                }

                SetPlaybackTime(0.01f, false);
                m_container.ActiveController.Play();
            }
        }
        #endregion

        #region Volume
        /// <summary>
        /// Volume is applied locally; nothing is sent over the network.
        /// </summary>
        public void UserChangedVolumeSlider(float value)
        {
            ChangeVolume(value);
        }

        private void ChangeVolume(float value)
        {
            m_container.ActiveController.AudioVolume = value;
            OnVolumeChanged?.Invoke(value);
        }
        #endregion
    }
}
