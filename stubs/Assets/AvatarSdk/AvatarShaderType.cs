// Stand-in for ItSeez3D.AvatarSdk.Core.AvatarShaderType (Avatar SDK).
namespace ItSeez3D.AvatarSdk.Core
{
    public enum AvatarShaderType { UnlitShader, LitShader, AvatarSdkLit }
}
