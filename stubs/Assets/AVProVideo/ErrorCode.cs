// Stand-in for RenderHeads.Media.AVProVideo.ErrorCode (AVPro Video).
namespace RenderHeads.Media.AVProVideo
{
    public enum ErrorCode { None = 0, LoadFailed = 100, DecodeFailed = 200 }
}
