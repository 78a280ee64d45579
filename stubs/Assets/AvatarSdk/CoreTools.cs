// Stand-in for ItSeez3D.AvatarSdk.Core.CoreTools (Avatar SDK): color helpers for tinting haircuts.
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    public static class CoreTools
    {
        public static Color CalculateAverageColor(Texture2D texture)
        {
            if (texture == null) return Color.black;
            var pixels = texture.GetPixels();
            if (pixels.Length == 0) return Color.black;
            float r = 0, g = 0, b = 0, a = 0;
            foreach (var p in pixels) { r += p.r; g += p.g; b += p.b; a += p.a; }
            return new Color(r / pixels.Length, g / pixels.Length, b / pixels.Length, a / pixels.Length);
        }

        // The tint that turns the average color into the target color, channel by channel.
        public static Vector4 CalculateTint(Color targetColor, Color averageColor)
            => new Vector4(targetColor.r - averageColor.r, targetColor.g - averageColor.g, targetColor.b - averageColor.b, 0);
    }
}
