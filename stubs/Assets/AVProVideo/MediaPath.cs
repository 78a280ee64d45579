// Stand-in for RenderHeads.Media.AVProVideo.MediaPath (AVPro Video): a media path and what it is relative to.
using System.IO;
using UnityEngine;

namespace RenderHeads.Media.AVProVideo
{
    public class MediaPath
    {
        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        public string Path { get; }
        public MediaPathType PathType { get; }

        public string GetResolvedFullPath()
        {
            if (System.IO.Path.IsPathRooted(Path) || Path.Contains("://")) return Path;
            return PathType switch
            {
                MediaPathType.RelativeToProjectFolder => System.IO.Path.Combine(Directory.GetParent(Application.dataPath).FullName, Path),
                MediaPathType.RelativeToStreamingAssetsFolder => System.IO.Path.Combine(Application.streamingAssetsPath, Path),
                MediaPathType.RelativeToDataFolder => System.IO.Path.Combine(Application.dataPath, Path),
                MediaPathType.RelativeToPersistentDataFolder => System.IO.Path.Combine(Application.persistentDataPath, Path),
                _ => Path,
            };
        }
    }
}
