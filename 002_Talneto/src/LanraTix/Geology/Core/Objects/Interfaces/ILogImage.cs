using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Objects;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ILogImage : IItem
    {
        /// <summary>
        /// The type of log image.
        /// </summary>
        string ImageType { get; }

        /// <summary>
        /// Any implementation of ILogImage is required to provide a method
        /// to asynchronously load the image into a Unity texture2D object.
        /// </summary>
        Task<Texture2D> LoadImageAsync();
    }
}
