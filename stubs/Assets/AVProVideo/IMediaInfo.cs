// Stand-in for RenderHeads.Media.AVProVideo.IMediaInfo (AVPro Video): facts about the opened media; without a decoder the
// duration is unknown (0).
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        double GetDuration();
    }
}
