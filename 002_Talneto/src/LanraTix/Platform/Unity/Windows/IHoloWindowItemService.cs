using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using System.Threading.Tasks;
using UnityEngine;
using System.Collections.Generic;
using System;

namespace Talneto.LanraTix.Platform.Unity.Windows
{
    /// <summary>
    /// Spawns, downloads and tracks cloud attachments and their buttons.
    /// </summary>
    public interface IHoloWindowItemService : IService, IDefaultable
    {
        /// <summary>
        /// Stays false until the serialized content has been spawned.
        /// </summary>
        public bool IsSerializedContentInitialized { get; set; }

        /// <summary>
        /// Adds the AssetItem as a model containing File and Serialization data at the current players location and adds it to the database.
        /// </summary>
        /// <param name="modelID">ModelID of the file/asset to be added.</param>
        public Task<bool> AddDownloadModel(string modelID);

        /// <summary>
        /// Adds the AssetItem as a model containing File and Serialization data at the given position and adds it to the database.
        /// </summary>
        /// <param name="modelID">ModelID of the file/asset to be added.</param>
        /// <param name="position">Position to show the object.</param>
        /// <param name="rotation">Rotation to show the object.</param>
        public Task<bool> AddDownloadModel(string modelID, Vector3 position, Quaternion rotation);

        /// <summary>
        /// Adds the attachment to the project and spawns it.
        /// </summary>
        /// <param name="ID"></param>
        public void SpawnAttachment(string ID);

        /// <summary>
        /// Destroys the live instance of the attached attachment
        /// </summary>
        /// <param name="ID"></param>
        public void DestroyAttachment(string ID);

        /// <summary>
        /// Spawns the AttachentObject buttons.
        /// </summary>
        /// <param name="attachmentModels">The attachments to create buttons for</param>
        /// <param name="buttonObject">Object of the button</param>
        /// <returns></returns>
        public List<GameObject> CreateCloudItemButtons(List<AttachmentModel> attachmentModels, GameObject buttonObject);

        /// <summary>
        /// Fetches the attachment with the given Id asynchronously.
        /// </summary>
        public Task GetAttachment(string Id);
        
        /// <summary>
        /// Raised after every serialized cloud item has been spawned.
        /// </summary>
        public event Action SerializedCloudItemsSpawned;
        /// <summary>
        /// Raised before spawning of serialized cloud items starts, and paired with
        /// SerializedCloudItemsSpawned.
        /// </summary>
        public event Action SerializedCloudItemsSpawnStarted;

        //Used when a thumbnail has been detached, which will then have the thumbnail appear again
        public void ThumbnailDetachHoloWindow(IHoloWindow holoWindow);
    }
}
