// Stand-in for UnityEngine.Video.VideoClip (Unity video): a video asset's path and length.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public string originalPath { get; set; }
        public double length { get; set; }
        public ulong frameCount { get; set; }
        public double frameRate { get; set; } = 30d;
        public uint width { get; set; }
        public uint height { get; set; }
    }
}
