/*
 * Converts between Unity's floating-point Color and ColorModel's four integer channels in both
 * directions, scaling each channel by 255.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api
{
    public static class ColorModelEx
    {
        public static Color ToColor(this Models.ColorModel model)
        {
            return new Color(model.R / 255f, model.G / 255f, model.B / 255f, model.A / 255f);
        }
        
        public static Models.ColorModel ToColorModel(this Color color)
        {
            // Casting to int truncates rather than rounds, so a channel of 0.5 gives 127.5 and
            // stores 127.
            return new Models.ColorModel { R = (int)(color.r * 255), G = (int)(color.g * 255), B = (int)(color.b * 255), A = (int)(color.a * 255) };
        }
    }
}
