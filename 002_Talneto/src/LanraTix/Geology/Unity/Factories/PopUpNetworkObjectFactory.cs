/*
 * Spawns a networked pop-up for a core item through the Photon room's sync service. The item's
 * name and Md, an ID, a label and a parenting flag travel as the spawn payload. The caller gets
 * the spawned object once the initialization callback has delivered it, or null if spawning
 * throws.
 */
using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Geology.Unity.Factories
{
    /// <summary>
    /// A class for spawning and initiliazing the
    /// pop-ups of core objects
    /// </summary>
    
    public class PopUpNetworkObjectFactory
    {

        public async Task<GameObject> SpawnNetworkedPopUp(
            Geology.Core.Objects.Core item,
            string ID,
            string labelName,
            bool isParented)
        {
            // The element order is the payload layout: SpawnPopUp reads index 2 back as the ID, so
            // reordering these entries breaks registration.
            object[] data = new object[]
            {
                item.Name,
                item.Md,
                ID,
                labelName,
                isParented
            };

            return await SpawnPopUp(data);
        }

        private async Task<GameObject> SpawnPopUp(object[] syncData)
        {
            string resourceName = "Photon/Prefabs/SyncedPopUp";
            var args = new PhotonSyncService.PhotonPrefabArgs(resourceName, default, default, 0, syncData);
            var ID = (string) syncData[2];
            GameObject obj = null;
            var called = false;
            // The wait below ends on the flag, not on obj, so a callback that delivers null still
            // completes the call.
            Action<GameObject> objInitialized = x=>
            {
                obj = x;
                called = true;
            };
            try
            {
                await PhotonRoom.room.PhotonSyncService.SpawnAndRegister(args, ID, objInitialized);
            }
            catch (Exception e)
            {
                Debug.LogError(e.ToString());
                // Exceptions are logged and turned into a null result, so callers must check for
                // null.
                return null;
            }
            
            // Polls every 100 ms until the callback runs. If the spawn throws, null is returned
            // above instead of waiting here.
            while (!called)
            {
                await Task.Delay(100);
            }
            return obj;
        }
    }
}
