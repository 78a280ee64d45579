// Stand-in for ItSeez3D.AvatarSdk.Core.TextureScaler (Avatar SDK): resizes a texture by nearest-neighbour sampling.
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    public static class TextureScaler
    {
        public static void ResizeFast(Texture2D texture, int width, int height, bool hasMipMap, FilterMode filterMode)
        {
            int w = texture.width, h = texture.height;
            var src = texture.GetPixels();
            var dst = new Color[width * height];
            for (var y = 0; y < height; y++)
                for (var x = 0; x < width; x++)
                    dst[y * width + x] = src.Length == 0 ? default : src[(y * h / height) * w + x * w / width];
            texture.Reinitialize(width, height);
            texture.SetPixels(dst);
            texture.filterMode = filterMode;
            texture.Apply(hasMipMap);
        }
    }
}
