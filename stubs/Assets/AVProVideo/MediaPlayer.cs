// Stand-in for RenderHeads.Media.AVProVideo.MediaPlayer (AVPro Video): no video is decoded; opening an existing file reports it
// ready and its first frame from the next Update, a missing one reports a load error; playback state is kept by Control.
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPlayer : MonoBehaviour
    {
        private readonly MediaControl m_control = new MediaControl();
        private bool m_pendingOpen;
        private bool m_pendingOk;

        public MediaPlayerEvent Events { get; } = new MediaPlayerEvent();
        public IMediaControl Control => m_control;
        public IMediaInfo Info => m_control;
        public float AudioVolume { get; set; } = 1f;
        public bool AutoStart { get; set; } = true;
        public float PlaybackRate { get; set; } = 1f;

        public bool OpenMedia(MediaPath path, bool autoPlay = true)
        {
            var full = path.GetResolvedFullPath();
            m_pendingOk = File.Exists(full) || full.Contains("://");
            m_pendingOpen = true;
            m_control.Reset(m_pendingOk && autoPlay);
            return m_pendingOk;
        }

        public void Play() => m_control.Playing = true;
        public void Pause() => m_control.Playing = false;
        public void CloseMedia() => m_control.Reset(false);
        public void ForceDispose() => m_pendingOpen = false;

        private void Update()
        {
            if (!m_pendingOpen) return;
            m_pendingOpen = false;
            if (!m_pendingOk)
            {
                Events.Invoke(this, MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                return;
            }
            Events.Invoke(this, MediaPlayerEvent.EventType.MetaDataReady, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.ReadyToPlay, ErrorCode.None);
            Events.Invoke(this, MediaPlayerEvent.EventType.FirstFrameReady, ErrorCode.None);
            if (m_control.Playing) Events.Invoke(this, MediaPlayerEvent.EventType.Started, ErrorCode.None);
        }
    }
}
