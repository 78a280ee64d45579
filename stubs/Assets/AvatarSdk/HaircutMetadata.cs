// Stand-in for ItSeez3D.AvatarSdk.Core.HaircutMetadata (Avatar SDK): a haircut's files.
namespace ItSeez3D.AvatarSdk.Core
{
    public class HaircutMetadata
    {
        public string Texture;
    }
}
