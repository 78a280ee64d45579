// Stand-in for ItSeez3D.AvatarSdk.Core.Strings (Avatar SDK): request state texts.
namespace ItSeez3D.AvatarSdk.Core
{
    public static class Strings
    {
        public const string GettingAvailableHaircuts = "Getting available haircuts";
    }
}
