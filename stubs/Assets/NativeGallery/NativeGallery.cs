// Stand-in for NativeGallery (yasirkula Native Gallery): no device gallery here, so a pick ends as cancelled (null path);
// LoadImageAtPath reads an image file into a Texture2D.
using System.IO;
using UnityEngine;

public static class NativeGallery
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public delegate void MediaPickCallback(string path);

    public static Permission GetImageFromGallery(MediaPickCallback callback, string title = "", string mime = "image/*")
    {
        callback?.Invoke(null);
        return Permission.Granted;
    }

    public static Texture2D LoadImageAtPath(string imagePath, int maxSize = -1, bool markTextureNonReadable = true, bool generateMipmaps = true)
    {
        if (string.IsNullOrEmpty(imagePath) || !File.Exists(imagePath)) return null;
        var texture = new Texture2D(2, 2, TextureFormat.RGBA32, generateMipmaps);
        return texture.LoadImage(File.ReadAllBytes(imagePath), markTextureNonReadable) ? texture : null;
    }
}
