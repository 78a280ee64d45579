using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Unity.Enums;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Sizes a core from its image: with the core's width as 1, its length follows the texture's
    /// aspect ratio. A flat image's width is the diameter, a 360° image's the circumference and a
    /// 180° image's half of it.
    /// </summary>
    public static class ICoreImageUtils
    {
        public static Vector3 ScaleCoreToTextureWidth(ICoreImage image, Texture2D texture)
        {
            if (texture == null || texture.width == 0)
            {
                return Vector3.one;
            }

            var widthInDiameters = image?.Format switch
            {
                WellCoreImageFormat.Image360 => Mathf.PI,
                WellCoreImageFormat.Image180 => Mathf.PI / 2f,
                _ => 1f
            };
            return new Vector3(1f, (float)texture.height / texture.width * widthInDiameters, 1f);
        }
    }
}
