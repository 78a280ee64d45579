// Stand-in for ItSeez3D.AvatarSdk.Core.SdkType (Avatar SDK).
namespace ItSeez3D.AvatarSdk.Core
{
    public enum SdkType { Cloud, LocalCompute, Offline }
}
