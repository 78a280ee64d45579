// Stand-in for ItSeez3D.AvatarSdk.Core.MeshFormat (Avatar SDK).
namespace ItSeez3D.AvatarSdk.Core
{
    public enum MeshFormat { PLY, FBX, GLTF }
}
