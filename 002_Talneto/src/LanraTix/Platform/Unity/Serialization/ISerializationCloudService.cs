using System;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Unity.Serialization
{
    /// <summary>
    /// Moves serialization session folders to and from the cloud.
    /// </summary>
    public interface ISerializationCloudService
    {
        /// <summary>
        /// Raised when ReadAsync has fetched the files.
        /// </summary>
        event Action OnGetSerializationFilesDone;
        /// <summary>
        /// OnStartSaving and OnDoneSaving surround each save.
        /// </summary>
        event Action OnStartSaving;
        event Action OnDoneSaving;

        /// <summary>
        /// Loads all session folders (create and pull all child folders)
        /// </summary>
        Task ReadAsync();

        /// <summary>
        /// Writes the active session folders, or creates a new one, if the thing that operates serializaation doesn't have a current session path
        /// </summary>
        Task<bool> WriteAsync();
    }
}
