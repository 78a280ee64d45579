/*
 * Binds a video control bar to a VideoPlayerHandler in both directions. Input from the play, loop,
 * volume and seek widgets is forwarded to the handler's request methods. The handler's events,
 * plus a per-frame poll in LateUpdate, push play, loop, lock and position state back into the
 * widgets. Grabbing and releasing the seek slider are reported separately, and while the local
 * user holds it the bar stops overwriting the slider position. The handler can be swapped at
 * runtime through the property, which moves the event subscriptions to the new handler.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.Video
{
    public class VideoControlBar : MonoBehaviour
    {
        #region VariableDeclarations
        [SerializeField] private VideoPlayerHandler m_videoPlayerHandler;

        [Header("UI References")]
        public ToggleButtonHelper PlayButton;
        public ToggleButtonHelper LoopButton;
        public Slider VolumeSlider;
        public Slider VideoSlider;
        public UIControl.CanvasUtils.CanvasSliderHelper SliderHelper;
        public TMP_Text PlaybackText;

        public VideoPlayerHandler VideoPlayerHandler
        {
            get => m_videoPlayerHandler;
            set
            {
                // Returning on the same handler keeps its events from being subscribed twice.
                if (m_videoPlayerHandler == value)
                {
                    return;
                }

                if (m_videoPlayerHandler != null)
                {
                    UnsubscribeVideoEvents(m_videoPlayerHandler);
                }

                m_videoPlayerHandler = value;
                SubscribeVideoEvents(m_videoPlayerHandler);
            }
        }

        /// <summary>
        /// True between the seek slider's pointer select and pointer deselect.
        /// </summary>
        private bool m_userHoldingSlider = false;
        #endregion

        #region MonoBehaviour Functions
        void Awake()
        {
            // Subscribes directly, then calls SetVideoPlayerHandler only to copy loop, play and
            // volume state into the widgets; the setter sees the same handler and returns without
            // subscribing again.
            if (m_videoPlayerHandler != null)
            {
                SubscribeVideoEvents(m_videoPlayerHandler);
                SetVideoPlayerHandler(m_videoPlayerHandler);
            }
        }

        void OnDestroy()
        {
            if (m_videoPlayerHandler != null)
            {
                UnsubscribeVideoEvents(m_videoPlayerHandler);
            }
        }

        void OnEnable()
        {
            // Widget listeners live only while the bar is enabled, whereas the handler events stay
            // subscribed from Awake until OnDestroy.
            PlayButton.OnClick += PlayPauseClicked;
            LoopButton.OnClick += LoopClicked;
            VolumeSlider.onValueChanged.AddListener(VolumeSlided);
            VideoSlider.onValueChanged.AddListener(PlaybackSlided);

            SliderHelper.OnPointerSelect += PlaybackSliderGrabbed;
            SliderHelper.OnPointerDeselect += PlaybackSliderReleased;
        }

        void OnDisable()
        {
            PlayButton.OnClick -= PlayPauseClicked;
            LoopButton.OnClick -= LoopClicked;
            VolumeSlider.onValueChanged.RemoveListener(VolumeSlided);
            VideoSlider.onValueChanged.RemoveListener(PlaybackSlided);

            SliderHelper.OnPointerSelect -= PlaybackSliderGrabbed;
            SliderHelper.OnPointerDeselect -= PlaybackSliderReleased;
        }

        private void SubscribeVideoEvents(VideoPlayerHandler videoPlayerHandler)
        {
            videoPlayerHandler.OnPlaybackChanged += SetPlaybackSlider;
            videoPlayerHandler.OnLockControls += LockControls;
            videoPlayerHandler.OnLoopChanged += SetLoopButton;
            videoPlayerHandler.OnPlayChanged += SetPlayButton;
        }

        private void UnsubscribeVideoEvents(VideoPlayerHandler videoPlayerHandler)
        {
            videoPlayerHandler.OnPlaybackChanged -= SetPlaybackSlider;
            videoPlayerHandler.OnLockControls -= LockControls;
            videoPlayerHandler.OnLoopChanged -= SetLoopButton;
            videoPlayerHandler.OnPlayChanged -= SetPlayButton;
        }

        void LateUpdate()
        {
            if (m_videoPlayerHandler == null)
            {
                return;
            }

            // The time label keeps updating while the slider is held, so it follows the dragged
            // position.
            PlaybackText.text = GetPlaybackString();

            // While the user holds the slider, the player's position is not written back, so the
            // drag is not overridden.
            if (m_userHoldingSlider)
            {
                return;
            }

            SetPlaybackSlider(m_videoPlayerHandler.CurrentNormalizedTime);
        }
        #endregion

        #region Public Functions
        public void SetVideoPlayerHandler(VideoPlayerHandler videoPlayerHandler)
        {
            VideoPlayerHandler = videoPlayerHandler;

            SetLoopButton(VideoPlayerHandler.IsLooping);
            SetPlayButton(VideoPlayerHandler.IsPlaying);
            SetVolumeSlider(videoPlayerHandler.VolumeLevel);
        }
        #endregion

        #region SliderGrab
        private void PlaybackSliderGrabbed()
        {
            m_userHoldingSlider = true;
            // Tells the handler a drag has started; the handler takes ownership if needed before
            // passing it on.
            m_videoPlayerHandler.SendVideoSliderGrabbed();
        }

        private void PlaybackSliderReleased()
        {
            m_userHoldingSlider = false;
            m_videoPlayerHandler.SendVideoSliderReleased();
        }
        #endregion

        #region ButtonActions
        public void PlayPauseClicked()
        {
            // Asks for the opposite of the handler's current play state; the button's toggle is
            // set only when the handler raises OnPlayChanged.
            VideoPlayerHandler.SendPlayPauseToggled(!VideoPlayerHandler.IsPlaying);
        }

        private void LoopClicked()
        {
            VideoPlayerHandler.SendLoopToggled(!VideoPlayerHandler.IsLooping);
        }
        #endregion

        #region OnSliderChanged
        private void VolumeSlided(float value)
        {
            VideoPlayerHandler.UserChangedVolumeSlider(value);
        }

        private void PlaybackSlided(float value)
        {
            // Every seek slider change is forwarded; the handler drops changes smaller than 0.01
            // of the clip.
            VideoPlayerHandler.UserSetPlaybackSlider(value);
        }
        #endregion

        #region UIActions
        private void LockControls(bool locked)
        {
            // Only play, seek and loop are locked; volume stays usable because the handler applies
            // it locally.
            PlayButton.Interactable = !locked;
            VideoSlider.interactable = !locked;
            LoopButton.Interactable = !locked;
        }

        void SetPlaybackSlider(float normalizedTime)
        {
            // After a seek the handler clears IsFrameReady until a new frame arrives, so the
            // slider waits instead of showing the pre-seek time.
            if (!m_videoPlayerHandler.IsFrameReady)
            {
                return;
            }

            normalizedTime = Mathf.Clamp01(normalizedTime);
            // SetValueWithoutNotify keeps programmatic updates from firing PlaybackSlided, which
            // would send them back as user seeks.
            VideoSlider.SetValueWithoutNotify(normalizedTime);
        }

        private void SetLoopButton(bool value)
        {
            LoopButton.SetToggle(value);
        }

        private void SetPlayButton(bool value)
        {
            PlayButton.SetToggle(value);
        }

        private void SetVolumeSlider(float volumeLevel)
        {
            // Unlike the seek slider, assigning value here notifies onValueChanged listeners when
            // the value changes.
            VolumeSlider.value = volumeLevel;
        }

        private string GetPlaybackString()
        {
            if (VideoPlayerHandler == null)
            {
                return "0:00";
            }

            // ClipLength never drops below 0.001, so a clip that has not loaded ends up here and
            // shows "0:00".
            if (VideoPlayerHandler.ClipLength <= 0.2f)
            {
                return "0:00";
            }

            var totalTime = TimeSpan.FromSeconds(VideoPlayerHandler.ClipLength);
            // Read from the slider rather than the player, so a drag previews its target time;
            // e.g. a slider at 0.25 on a 600 s clip gives 150 s, shown as "2:30".
            var playbackTime = TimeSpan.FromSeconds(VideoSlider.value * VideoPlayerHandler.ClipLength);

            string playBackString;
            
            // Clips of an hour or longer switch to h:mm:ss so the hours are kept.
            if (totalTime.Hours > 0)
            {
                playBackString = playbackTime.ToString(@"h\:mm\:ss");
                totalTime.ToString(@"h\:mm\:ss");
            }
            else
            {
                playBackString = playbackTime.ToString(@"m\:ss");
                totalTime.ToString(@"m\:ss");
            }

            return playBackString;
        }
        #endregion
    }
}
