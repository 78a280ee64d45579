// Stand-in for AVPro Video's internal media control (RenderHeads.Media.AVProVideo): the playback state of the opened media.
namespace RenderHeads.Media.AVProVideo
{
    internal class MediaControl : IMediaControl, IMediaInfo
    {
        private double m_time;
        private bool m_looping;
        internal bool Playing;

        internal void Reset(bool playing)
        {
            m_time = 0;
            Playing = playing;
        }

        public double GetCurrentTime() => m_time;
        public void Seek(double time) => m_time = time;
        public bool IsLooping() => m_looping;
        public void SetLooping(bool looping) => m_looping = looping;
        public bool IsPlaying() => Playing;
        public double GetDuration() => 0;
    }
}
