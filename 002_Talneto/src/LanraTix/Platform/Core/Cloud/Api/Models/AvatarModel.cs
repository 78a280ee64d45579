/*
 * Stores an avatar's appearance: a name, a code, a body type, a hair style and three colors, plus
 * a timestamp string. The colors are ColorModel objects with integer channels that ColorModelEx
 * turns into Unity Colors and back.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Cloud.Api.Models
{
    [System.Serializable]
    public sealed class AvatarModel
    {
        public string Id { get => id; set => id = value; }
        public string Name { get => name; set => name = value; }
        public string AvatarCode { get => avatarCode; set => avatarCode = value; }
        public string BodyType { get => bodyType; set => bodyType = value; }
        public string HairStyle { get => hairStyle; set => hairStyle = value; }
        /// <summary>
        /// Each color is a nested serialized object, not a Unity Color. Convert it with ToColor
        /// before use and with ToColorModel before storing it back.
        /// </summary>
        public ColorModel ClothingColor { get => clothingColor; set => clothingColor = value; }
        public ColorModel HairColor { get => hairColor; set => hairColor = value; }
        public ColorModel SkinColor { get => skinColor; set => skinColor = value; }
        /// <summary>
        /// TimeStamp is a raw string; no parsing happens here.
        /// </summary>
        public string TimeStamp { get => timeStamp; set => timeStamp = value; }

        [SerializeField] private string id;
        [SerializeField] private string name;
        [SerializeField] private string avatarCode;
        [SerializeField] private string bodyType;
        [SerializeField] private string hairStyle;
        [SerializeField] private ColorModel clothingColor;
        [SerializeField] private ColorModel hairColor;
        [SerializeField] private ColorModel skinColor;
        [SerializeField] private string timeStamp;
    }
}
