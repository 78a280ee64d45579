// Stand-in for ItSeez3D.AvatarSdk.Core.TexturedMesh (Avatar SDK): a mesh with its texture.
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    public class TexturedMesh
    {
        public Mesh mesh;
        public Texture2D texture;
    }
}
