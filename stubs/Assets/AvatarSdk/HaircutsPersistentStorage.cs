// Stand-in for ItSeez3D.AvatarSdk.Core.HaircutsPersistentStorage (Avatar SDK): where downloaded haircut files are kept.
using System.IO;
using UnityEngine;

namespace ItSeez3D.AvatarSdk.Core
{
    public class HaircutsPersistentStorage
    {
        public static HaircutsPersistentStorage Instance { get; } = new HaircutsPersistentStorage();

        public HaircutMetadata GetHaircutMetadata(string haircutId, string avatarCode)
        {
            var folder = Path.Combine(Application.persistentDataPath, "avatars", avatarCode ?? "", "haircuts", haircutId ?? "");
            return new HaircutMetadata { Texture = Path.Combine(folder, haircutId + ".png") };
        }
    }
}
