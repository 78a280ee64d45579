/*
 * Defines MIME content types as named constants grouped by top-level type, each wrapping its type
 * string. Equality and hashing ignore case, so values compare equal regardless of letter case. A
 * ContentType also compares equal to a raw string holding the same text.
 */
using System;

namespace Assets.Talneto.LanraTixPlatform.Platform.Core.Cloud.Api
{
    public static class ContentTypes
    {
        public static class Image
        {
            public static ContentType Any = new ContentType("image/*");
            public static ContentType Png = new ContentType("image/png");
            public static ContentType Gif = new ContentType("image/gif");
            public static ContentType Tiff = new ContentType("image/tiff");
            public static ContentType Jpeg = new ContentType("image/jpeg");
            /// <summary>
            /// Jpg and Jpeg hold different strings, so they are not equal to each other.
            /// </summary>
            public static ContentType Jpg = new ContentType("image/jpg");
        }

        public static class Video
        {
            public static ContentType Any = new ContentType("video/*");
        }

        public static class Audio
        {
            public static ContentType Any = new ContentType("audio/*");
            public static ContentType Wav = new ContentType("audio/wav");
        }

        public static class Application
        {
            public static ContentType Fbx = new ContentType("application/fbx");
            public static ContentType Obj = new ContentType("application/obj");
            public static ContentType Glb = new ContentType("application/glb");
            public static ContentType Gltf = new ContentType("application/gltf");
            public static ContentType Json = new ContentType("application/json");
            public static ContentType Pdf = new ContentType("application/pdf");
            public static ContentType Zip = new ContentType("application/zip");
            public static ContentType XZip = new ContentType("application/x-zip");
            public static ContentType XZipCompressed = new ContentType("application/x-zip-compressed");
            public static ContentType Unknown = new ContentType("application/octet-stream");
        }
    }

    public sealed class ContentType
    {
        public ContentType(string type) => Type = type;

        public string Type { get; }

        /// <summary>
        /// Lets a ContentType be passed wherever a string is expected. The instance must not be
        /// null, since the operator reads its Type.
        /// </summary>
        public static implicit operator string(ContentType t) => t.Type;

        public static explicit operator ContentType(string t) => new ContentType(t);

        /// <summary>
        /// object.Equals returns true when both sides are null and false when only one is.
        /// Otherwise it falls through to the Equals override below.
        /// </summary>
        public static bool operator ==(ContentType a, ContentType b) => object.Equals(a, b);

        public static bool operator !=(ContentType a, ContentType b) => !object.Equals(a, b);

        /// <summary>
        /// Accepts either another ContentType or a plain string. For example, "IMAGE/PNG" equals
        /// Png because both comparisons are OrdinalIgnoreCase.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ContentType ct && string.Equals(ct.Type, Type, StringComparison.OrdinalIgnoreCase) ||
                   obj is string str && string.Equals(str, Type, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString() => Type;

        /// <summary>
        /// The hash uses the same case-insensitive comparer as Equals, so "Image/Png" and
        /// "image/png" share a hash bucket.
        /// </summary>
        public override int GetHashCode() => StringComparer.OrdinalIgnoreCase.GetHashCode(Type);
    }
}
