// Stand-in for UnityEngine.Video.VideoSource (Unity video): where a VideoPlayer reads from.
namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
}
