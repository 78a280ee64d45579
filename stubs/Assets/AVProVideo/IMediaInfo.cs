// Stand-in for RenderHeads.Media.AVProVideo.IMediaInfo (AVPro Video): facts about the opened media; the duration is read from
// the file's header (0 when it is unknown).
namespace RenderHeads.Media.AVProVideo
{
    public interface IMediaInfo
    {
        double GetDuration();
    }
}
