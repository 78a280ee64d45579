// Stand-in for UnityEngine.Video.VideoPlayer (Unity video; a MonoBehaviour here so the frame loop updates it): holds the playback state (nothing is decoded);
// time advances with the engine's time while playing, stopping or looping at the clip's length.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);
        public delegate void FrameReadyEventHandler(VideoPlayer source, long frameIdx);

        private readonly System.Collections.Generic.Dictionary<ushort, float> m_Volumes = new System.Collections.Generic.Dictionary<ushort, float>();
        private double m_Time;
        private string m_Url;
        private VideoClip m_Clip;

        public VideoSource source { get; set; }

        public string url { get => m_Url; set { m_Url = value; Stop(); } }
        public VideoClip clip { get => m_Clip; set { m_Clip = value; Stop(); } }
        public RenderTexture targetTexture { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool isLooping { get; set; }
        public bool sendFrameReadyEvents { get; set; }
        public bool skipOnDrop { get; set; } = true;
        public float playbackSpeed { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        public bool isPaused { get; private set; }
        public bool isPrepared { get; private set; }
        public double length => source == VideoSource.VideoClip && clip != null ? clip.length : 0d;
        public double frameRate => clip != null ? (float)clip.frameRate : 0f;
        public long frame => (long)(m_Time * frameRate);
        public ulong frameCount => clip != null ? clip.frameCount : 0;
        /// <summary>
        /// Seeking finishes inside this setter, so seekCompleted fires before it returns, while
        /// Unity seeks asynchronously and raises the event later.
        /// </summary>
        public double time { get => m_Time; set { m_Time = value < 0 ? 0 : value; seekCompleted?.Invoke(this); } }

        public event EventHandler prepareCompleted;
        public event EventHandler started;
        public event EventHandler loopPointReached;
        public event EventHandler seekCompleted;
        public event ErrorEventHandler errorReceived;
        public event FrameReadyEventHandler frameReady;

        /// <summary>
        /// Preparation finishes at once, so prepareCompleted fires before Prepare returns, while
        /// Unity prepares asynchronously and raises it later.
        /// </summary>
        public void Prepare()
        {
            if (isPrepared) return;
            if (source == VideoSource.Url ? string.IsNullOrEmpty(url) : clip == null) { errorReceived?.Invoke(this, "Nothing to play"); return; }
            isPrepared = true;
            prepareCompleted?.Invoke(this);
        }

        public void Play()
        {
            Prepare();
            if (!isPrepared || isPlaying) return;
            isPlaying = true;
            isPaused = false;
            started?.Invoke(this);
        }

        public void Pause() { if (isPlaying) { isPlaying = false; isPaused = true; } }
        public void Stop() { isPlaying = isPaused = isPrepared = false; m_Time = 0; }
        public float GetDirectAudioVolume(ushort trackIndex) => m_Volumes.TryGetValue(trackIndex, out var v) ? v : 1f;
        public void SetDirectAudioVolume(ushort trackIndex, float volume) => m_Volumes[trackIndex] = Mathf.Clamp01(volume);

        private void OnEnable() { if (playOnAwake) Play(); }

        private void Update()
        {
            if (!isPlaying) return;
            m_Time += Time.deltaTime * playbackSpeed;
            if (sendFrameReadyEvents) frameReady?.Invoke(this, frame);
            if (length > 0 && m_Time >= length)
            {
                loopPointReached?.Invoke(this);
                if (isLooping) m_Time %= length; else { m_Time = length; isPlaying = false; }
            }
        }
    }
}
