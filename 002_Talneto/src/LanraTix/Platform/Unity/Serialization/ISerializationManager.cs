using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Assets.Talneto.LanraTixPlatform.Platform.Unity.Serialization;

using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;

namespace Talneto.LanraTix.Platform.Unity.Serialization
{
    /// <summary>
    /// Reads and writes view model and service state under FullPathBase.
    /// </summary>
    public interface ISerializationManager
    {
        string FullPathBase { get; }
        /// <summary>
        /// The string is the loaded path. The bool is passed on as it was when the state was
        /// loaded.
        /// </summary>
        event Action<string, bool> NewStateLoaded;

        /// <summary>
        /// Asynchronous, so loaded state only exists once the task completes.
        /// </summary>
        Task Read(string folderPath);
        Task ReadServiceFromPath(ISerializationHandlerBase service, string path);

        /// <summary>
        /// Writes a service DTO at once. Use this after Reset, which stops automatic file updates.
        /// </summary>
        void WriteServiceDto(ISerializationHandlerBase service, string folderpath);

        /// <summary>
        /// T is limited to game object view models.
        /// </summary>
        void Write<T>(T viewModel, string folderPath) where T : IGameObjectViewModel;

        /// <summary>
        /// Resets the serialization manager to be in a reset state, and it will not update files if changed internally. Use WriteServiceDto instead in this case.
        /// </summary>
        void Reset();

        /// <summary>
        /// keys narrows the result. The overload without keys returns every serialized window.
        /// </summary>
        List<string> GetSerializedWindows(string folderPath, List<string> keys);

        /// <summary>
        /// Returns true and the id of the window when key is found under folderPath.
        /// </summary>
        bool IsSerializedWindow(string folderPath, string key, out string id);

        void WriteStateTofolderPath(string folderPath);
        List<string> GetSerializedWindows(string folderPath);
        /// <summary>
        /// If writeSession is true, the loaded state is also written to the session.
        /// </summary>
        Task ReadStateFolder(string folderPath, bool writeSession = false);

        Task GetFilesFromCloud();

        /// <summary>
        /// Later paths are built relative to this subfolder.
        /// </summary>
        void SetSubFolder(string subFolder);

        Task ReadPresentationHoloWindow<T>(T viewModel, string folderPath, bool writeSession = false)
            where T : IHoloWindow;

        Task PushFilesToCloud();

        // Read Services from saved files, core files which the user has been working on.
        void ReadServices();
        /// <summary>
        /// Applies state from the session to an object that already exists.
        /// </summary>
        void ApplyObjectFromSession<T>(T viewModel);
    }
}
