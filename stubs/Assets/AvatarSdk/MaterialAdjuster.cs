// Stand-in for ItSeez3D.AvatarSdk.Core.MaterialAdjuster (Avatar SDK): makes the material of a haircut.
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    public class MaterialAdjuster
    {
        public static Material GetHaircutMaterial(Texture2D texture, string haircutName, AvatarShaderType shaderType)
        {
            return new Material(Shader.Find("Standard")) { name = haircutName, mainTexture = texture };
        }
    }
}
