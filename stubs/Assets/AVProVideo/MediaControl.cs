// Stand-in for AVPro Video's internal media control (RenderHeads.Media.AVProVideo): the playback state of the opened media;
// its time advances while it plays, up to the clip's duration (wrapping round when looping).
namespace RenderHeads.Media.AVProVideo
{
    internal class MediaControl : IMediaControl, IMediaInfo
    {
        private double m_time;
        private double m_duration;
        private bool m_looping;
        internal bool Playing;

        internal void Reset(bool playing, double duration = 0)
        {
            m_time = 0;
            m_duration = duration;
            Playing = playing;
        }

        // Plays on by the given seconds; at the end of a clip of known duration it wraps round when looping, else stops there.
        internal void Advance(double seconds)
        {
            if (!Playing) return;
            m_time += seconds;
            if (m_duration <= 0 || m_time < m_duration) return;
            if (m_looping) m_time %= m_duration;
            else (m_time, Playing) = (m_duration, false);
        }

        public double GetCurrentTime() => m_time;
        public void Seek(double time) => m_time = time;
        public bool IsLooping() => m_looping;
        public void SetLooping(bool looping) => m_looping = looping;
        public bool IsPlaying() => Playing;
        public double GetDuration() => m_duration;
    }
}
