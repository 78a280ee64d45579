// Stand-in for RenderHeads.Media.AVProVideo.MediaPathType (AVPro Video): what a media path is relative to.
namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType { AbsolutePathOrURL, RelativeToProjectFolder, RelativeToStreamingAssetsFolder, RelativeToDataFolder, RelativeToPersistentDataFolder }
}
