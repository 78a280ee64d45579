// Stand-in for RenderHeads.Media.AVProVideo.IMediaControl (AVPro Video): playback control.
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaControl
    {
        double GetCurrentTime();
        void Seek(double time);
        bool IsLooping();
        void SetLooping(bool looping);
        bool IsPlaying();
    }
}
