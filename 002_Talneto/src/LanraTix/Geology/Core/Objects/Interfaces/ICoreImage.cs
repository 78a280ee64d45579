using Talneto.LanraTix.Geology.Unity.Enums;
using Talneto.LanraTix.Platform.Core.Objects;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ICoreImage : IItem
    {
        /// <summary>
        /// The type of core image.  Expected to be one of the following:
        ///     core_image_RGB
        ///     core_image_UV
        ///     core_image_CWT
        /// This type is stored in the Value AND ValueDescription fields.
        /// </summary>
        string CoreType { get; }

        /// <summary>
        /// True if the image has been uploaded to assist in loading it.
        /// </summary>
        bool IsResourceTexture { get; }


        /// <summary>
        /// Obtains the format of the image.
        /// </summary>
        WellCoreImageFormat Format { get; }
        /// <summary>
        /// StartMd and EndMd give the depth range of the image; both are read-only.
        /// </summary>
        float StartMd { get; }
        float EndMd { get; }
        float Diameter { get; }
        float GetWellCoreLength() => EndMd - StartMd;

        /// <summary>
        /// A technical ID that will reference this core image thru the resource manager,
        /// but only if IsResourceTexture is true.
        /// </summary>
        string ImageResourceID();
        /// <summary>
        /// Any implementation of ICoreImage is required to provide a method
        /// to asynchronously load the image into a Unity texture2D object.
        /// </summary>
        Task<Texture2D> LoadImageAsync();
        /// <summary>
        /// Any implementation of ICoreImage is required to provide a method
        /// to asynchronously load the image into a byte array.
        /// </summary>
        Task<byte[]> LoadImageBytesAsync();
    }
}
