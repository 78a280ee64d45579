/*
 * Keeps a static map from string IDs to networked GameObjects and coordinates their spawning and
 * removal across a Photon room. Spawning always happens on the master client: other clients
 * forward the request by RPC and poll the map until the ID appears. The master instantiates the
 * room object plus a companion SyncObject that carries the view ID and the string ID. Removal is
 * broadcast as a buffered RPC; each client drops the ID and destroys its local counterpart, while
 * the master first takes ownership and then calls PhotonNetwork.Destroy. The map is cleared when
 * the lobby reports leaving the room.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Photon.Pun;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ARRooms;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Photon;
using Talneto.LanraTix.Platform.Unity.Application;

namespace Talneto.LanraTix.Platform.Unity.Networking
{
	public class PhotonSyncService : MonoBehaviour, IPunObservable
	{
		private PhotonView m_photonView;
		/// <summary>
		/// Static, so every instance shares one map and it outlives this component; only
		/// OnLeaveRoom clears it entirely.
		/// </summary>
		private static Dictionary<string, GameObject> SyncedTransforms = new Dictionary<string, GameObject>();
		private INetworkLobbyCallbacks m_lobbyCallbacks;
		private SceneContext m_projectSceneContext;

		/// <summary>
		/// Group parent object for network objects.
		/// </summary>
		public Transform SyncTransformCollection { get; private set; }

		#region Delegates
		/// <summary>
		/// Clears all synced objects. Mainly for editor.
		/// </summary>
		public void OnLeaveRoom()
		{
			DebugTools.Log($"[PHOTONSYNC] Cleared synced transforms");
			SyncedTransforms.Clear();
		}

		/// <summary>
		/// Set sync enabled of all transforms
		/// </summary>
		/// <param name="enabled">Toggle enabled boolean</param>
		public void SetSync(bool enabled)
		{
			// Passing true includes inactive children, so disabled synced objects also receive the
			// flag.
			foreach (PhotonSyncTransform syncTransform in SyncTransformCollection.GetComponentsInChildren<PhotonSyncTransform>(true))
			{
				syncTransform.SetSync(enabled);
			}
		}
        #endregion

		#region MonoBehaviour Functions
		public void Awake()
		{
			m_photonView = GetComponent<PhotonView>();
            // A fixed view ID gives this service the same PhotonView on every client, which the
            // RPCs sent through m_photonView need in order to reach the matching instance.
            m_photonView.ViewID = 1;
			SetUpHierarchy();
		}

		/// <summary>
		/// Create parent gameobject for network objects
		/// </summary>
		private void SetUpHierarchy()
        {
			GameObject networkTransforms = new GameObject("NetworkTransforms");
			SyncTransformCollection = networkTransforms.transform;
			networkTransforms.transform.position = Vector3.zero;
			networkTransforms.transform.rotation = Quaternion.identity;
			networkTransforms.transform.localScale = Vector3.one;
        }

		/// <summary>
		/// Destroys gameobject and remove synced id from server. Needed to prevent gridlocks
		/// </summary>
		/// <param name="local">Local transform to destroy</param>
		/// <param name="id">Id to destroy</param>
		private void DestroyAndRemove(PhotonLocalTransform local, string id)
        {
			DebugTools.Log($"[PHOTONSYNC] Destroy and remove: Found object - [{local != null}] [{local?.UniqueID}_{local?.name}] ID:{id}");
			if (local != null)
			{
				// The networked counterpart is reached through the local object's Remote link and
				// removed before the local object is destroyed.
				Remove(local?.Remote?.GetComponent<PhotonSyncTransform>(), id);
				Destroy(local?.gameObject); /// This should lead to the network call of destroying on all clients, if not triggered by it.
			}
		}

		/// <summary>
		/// Key method to ensure gameobject destruction everywhere.
		/// Call this instead of Destroy() (deprecated) or PhotonNetwork.Destroy() to ensure proper behavior
		/// </summary>
		/// <param name="local"></param>
		public void RemoveForAll(PhotonLocalTransform local)
		{
			if (local == null)
			{
				return;
			}
			DebugTools.Log($"[PHOTONSYNC] Remove for all " + local?.UniqueID);
			// Offline, only the local object is destroyed and no ID cleanup runs, because no RPC
			// is sent.
			if (!SceneReferences.Instance.PhotonLobby.IsConnected)
			{
                Destroy(local.gameObject);
				return;
			}
			// AllBufferedViaServer routes through the server to every client, this one included,
			// and buffering replays the removal to players who join later.
			m_photonView.RPC("RPC_DestroyAndRemove", RpcTarget.AllBufferedViaServer, local.UniqueID);
		}

		/// <summary>
		/// Local sided destroy and remove.
		/// </summary>
		/// <param name="localID"></param>
		[PunRPC]
		public void RPC_DestroyAndRemove(string localID)
		{
			// we did sync the ID with "," which isn't possible with RPC, so before all fall apart, convert back.
			localID = localID.Replace(',', '.');

			DebugTools.Log($"[PHOTONSYNC] Remove: {localID}");
			// A missing ID is only logged; node stays null, so the branch below calls Remove with
			// a null sync transform, which drops the ID and logs. Trace: TryGet false → node null
			// → syncTransform null → LocalTransform check true → Remove(null, id).
			if (!TryGet(localID, out GameObject node))
			{
				DebugTools.LogError("[PHOTONSYNC] Got request to remove, but did not find " + localID);
			}
			else if (node == null)
			{
				DebugTools.Log("[PHOTONSYNC] Network object already removed. Removing ID only.");
			}
			PhotonSyncTransform syncTransform = node?.GetComponent<PhotonSyncTransform>();
			// With no local counterpart only the networked side is removed; otherwise
			// DestroyAndRemove handles both sides.
			if (syncTransform?.LocalTransform == null)
            {
				Remove(syncTransform,localID);
				return;
			}
			DestroyAndRemove(syncTransform?.LocalPhoton, localID);
		}

		/// <summary>
		/// async void, so callers continue before the ownership wait below finishes.
		/// </summary>
		private async void Remove(PhotonSyncTransform photonSyncTransform, string localID)
        {
			// The ID is dropped first, even when the transform turns out to be null.
			SyncedTransforms.Remove(localID);

			if (photonSyncTransform == null)
            {
				DebugTools.LogError("[PHOTONSYNC] cannot remove null!!");
				return;
            }
			// verify
			//copy id, it might get removed
			PhotonIdMapper idHandler = photonSyncTransform.GetComponent<PhotonIdMapper>();
			string id = idHandler.LocalObjectId;
			// The mapper's ID is compared with the requested one; this and the checks below only
			// log mismatches and never stop the removal.
			bool isMatchingId = id == localID; // after migration will be the same, but next itll introduce a new one from server

			// localID was removed just above, so this lookup finds an entry only when the mapper
			// holds a different ID.
			if (!SyncedTransforms.TryGetValue(id, out GameObject synced))
            {
				DebugTools.LogWarning("[PHOTONSYNC] No ID found for syncTransform");
			}

			bool isMatchingSync = photonSyncTransform.gameObject == synced;

            if (isMatchingSync && isMatchingId)
            {
				DebugTools.Log("[PHOTONSYNC] Matching gameobject with id found for removal " + id); 
            }
			if (!isMatchingSync)
            {
				DebugTools.Log($"[PHOTONSYNC] No matching [gameobject] was found for ID:{id} GameObject:[{photonSyncTransform}] -- Found:[{synced}]");
			}
			if (!isMatchingId)
            {
				DebugTools.Log($"[PHOTONSYNC] No matching [id] was found for ID:{id} GameObject:{photonSyncTransform}");
			}
			// get ownership
			PhotonView view = photonSyncTransform.GetComponent<PhotonView>();
            // Non-master clients stop here after dropping the ID; only the master takes ownership
            // and destroys.
            if (PhotonNetwork.IsMasterClient)
            {
				DebugTools.Log("[PHOTONSYNC] Remove object master client ownership request sent: " + id);
				view.RequestOwnership();
				photonSyncTransform.SetDestroyedWithIntent();

				// Polls every 50 ms until the ownership request is granted, and the destroy waits
				// for it.
				while (!view.IsMine)
                {
					await Task.Delay(50);
                }
				// remove from owned objects
				DebugTools.Log("[PHOTONSYNC] Remove ownership request complete: " + id);
				PhotonNetwork.Destroy(photonSyncTransform.gameObject);
			}
		}

		public void Start()
		{
			m_lobbyCallbacks = SceneReferences.Instance.PhotonLobby;
			AddListeners();
		}

		/// <summary>
		/// Removes listeners on destroy
		/// </summary>
		private void OnDestroy()
		{
			RemoveListeners();
		}

		/// <summary>
		/// Enumerates an object in our dictionary with associated id. Adds to a dictionary
		/// </summary>
		/// <param name="view">View of the NetworkObject</param>
		/// <param name="id">Registered id of the NetworkObject</param>
		public void AddSyncId(PhotonView view, string id)
		{
			DebugTools.LogWarning($"[PHOTONSYNC] AddSyncId pv:{view.ViewID} local:{id}");
			InitSyncedId(id, view.gameObject);
		}

		private void InitSyncedId(string id, GameObject syncObject)
        {
			// An existing entry is overwritten, so re-registering an ID points it at the newest
			// object.
			if (SyncedTransforms.ContainsKey(id))
			{
				SyncedTransforms[id] = syncObject;
			}
			else
			{
				SyncedTransforms.Add(id, syncObject.gameObject);
			}

			if (syncObject == null)
			{
				SyncedTransforms.Remove(id);
				DebugTools.LogError("[PHOTONSYNC] Cannot init a destroyed gameobject.");
				return;
			}
			// ID's given from the server need to be initialized.
			PhotonIdMapper idRegister = syncObject.GetComponent<PhotonIdMapper>();
			// The mapper is added when the object lacks one, so every registered object ends up
			// carrying its string ID.
			if (idRegister == null)
			{
				idRegister = syncObject.AddComponent<PhotonIdMapper>();
			}
			idRegister.Init(id);
		}

		/// <summary>
		/// Tries to find the registered networked object. 
		/// </summary>
		/// <param name="id">ID to find</param>
		/// <param name="SyncedGameObject">The gameobject attached to the ID</param>
		/// <returns>Is the id present?</returns>
		public bool TryGet(string id, out GameObject SyncedGameObject)
		{
			SyncedGameObject = null;
			// A null ID returns false before the dictionary lookup, which would throw on a null
			// key.
			if (id is null)
			{
				return false;
			}
			if (SyncedTransforms.TryGetValue(id, out SyncedGameObject))
			{
				return true;
			}
			return false;
		}

		public void AddToDictionary(string ID, GameObject gameObject)
		{
			// Add throws on a duplicate ID, unlike InitSyncedId, which overwrites.
			SyncedTransforms.Add(ID, gameObject);
		}

		/// <summary>
		/// Check if the ID is registered and has an object attached
		/// </summary>
		/// <param name="id">The gameobject ID</param>
		/// <param name="registeredObject">The GameObject attached to the ID</param>
		/// <returns>If an object is registered to this ID</returns>
		public bool ExistsAndIsAlive(string id, out GameObject registeredObject)
		{
			// An ID can stay mapped to a destroyed object; this check also requires the object to
			// pass Unity's null comparison.
			if (TryGet(id, out registeredObject)&&registeredObject != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Spawns a synced remote window, forwarding the request when not master client.
		/// </summary>
		/// <param name="id"></param>
		public void SpawnSyncTransform(string id)
		{
			// Commas are replaced with dots before the ID is sent or used.
			id = id.Replace(',', '.');
			if (!PhotonNetwork.IsMasterClient)
			{
				// A non-master client sends the request to every other client, the master among
				// them; a master spawns directly.
				m_photonView.RPC("RPC_SpawnSyncTransform", RpcTarget.Others, id);
			}
			else
			{
				RPC_SpawnSyncTransform(id);
			}
		}

		/// <summary>
		/// Spawns a synced remote window with the given id.
		/// </summary>
		/// <param name="id"></param>
		[PunRPC]
		public async void RPC_SpawnSyncTransform(string id)
		{
			await SpawnNetworkedTransform(id);
		}

		private async Task SpawnNetworkedTransform(string uniqueID)
		{
			PhotonPrefabArgs args =
				new PhotonPrefabArgs("Photon/Prefabs/RemoteWindow");
			// Calls SpawnAndRegister on the room's registered service instance, with no spawn
			// callback.
			await PhotonRoom.room.PhotonSyncService.SpawnAndRegister(args, uniqueID, null);
		}

		/// <summary>
		/// Spawn and registers spawned object ID on network. Do not use directly. Use <see cref="PhotonRoot.SpawnNetworkedTransform(UpdateableTransform)"/>
		/// </summary>
		/// <param name="prefabName">Calls PUN prefab on server</param>
		/// <param name="id">ID registered for server to sync with</param>
		/// <param name="position">optional position</param>
		/// <param name="rotation">optional rotation</param>
		/// <param name="OnSpawned">Delegated called after spawning (but before remote side spawning completion provides reference)</param>
		/// <returns></returns>
		public async Task<bool> SpawnAndRegister(PhotonPrefabArgs prefabArgs, string id, Action<GameObject> OnSpawned = null)
		{
			DebugTools.Log("start spawn network object: " + id);
			if (PhotonNetwork.IsMasterClient)
			{
				return await SpawnAndRegisterInternal(prefabArgs, id, OnSpawned);
			}
			// Send RPC to master to do create, needed by PUN
			m_photonView.RPC("RPC_SpawnAndRegister", RpcTarget.MasterClient, prefabArgs.ToObject(), id);

            // Wait one to ensure the message is processed and the remote objects have registered their ids
            while (!SyncedTransforms.ContainsKey(id))
            {
                await Task.Delay(100);
            }
			DebugTools.Log("[PHOTONSYNC] Successfully found RPC created gameobject!");
			// Initialized from the RPC function locally, can return.
			OnSpawned?.Invoke(SyncedTransforms[id]);
			return true;
		}

		/// <summary>
		/// Spawn and register request RPC call, processes request on master client.
		/// </summary>
		/// <param name="prefabName">The prefab name to instantiate on all clients.</param>
		/// <param name="id">The ID to register the created object</param>
		/// <param name="position">Pos</param>
		/// <param name="rotation">Rot</param>
		[PunRPC]
		public void RPC_SpawnAndRegister(object[] prefabArgs, string id)
		{
			// Only the master may instantiate room objects, so a request arriving anywhere else is
			// logged and dropped.
			if (!PhotonNetwork.IsMasterClient)
			{
				DebugTools.LogError("[PHOTONSYNC] RPC spawn and register sent to other than master client! ");
				return;
			}
			// Not awaited; the returned result is discarded.
			SpawnAndRegisterInternal(PhotonPrefabArgs.FromObject(prefabArgs), id, null);
		}

		/// <summary>
		/// Local RPC function called by remote side. Handles spawning, registering and initializing of the networked object, synced on all clients.
		/// </summary>
		/// <param name="prefabName"></param>
		/// <param name="id"></param>
		/// <param name="position"></param>
		/// <param name="rotation"></param>
		/// <param name="OnSpawned"></param>
		/// <returns></returns>
		public async Task<bool> SpawnAndRegisterInternal(PhotonPrefabArgs prefabArgs, string id, Action<GameObject> OnSpawned)
		{
			GameObject SyncedGameObject = null;
			// An ID that is already present is not spawned again. The entry is re-initialized, the
			// callback receives the existing object (possibly destroyed), and false is returned.
			if (TryGet(id, out SyncedGameObject))
			{
				if (SyncedGameObject == null)
				{
					DebugTools.LogWarning("[PHOTONSYNC] Object was already synced but deleted.");
				}
				InitSyncedId(id, SyncedGameObject);
				DebugTools.LogWarning("[PHOTONSYNC] Id " + id + " was registered, init called to ensure sync.");
				OnSpawned?.Invoke(SyncedGameObject);

				return false;
			}
			if (!PhotonNetwork.IsMasterClient)
			{
				DebugTools.LogError("[PHOTONSYNC] Cannot spawn items if not master client.");
				return false;
			}
			// Only master client can instantiate objects
			SyncedGameObject = PhotonNetwork.InstantiateRoomObject(prefabArgs.Prefab, prefabArgs.Pos, prefabArgs.Rot, prefabArgs.Group, prefabArgs.Data);

			PhotonView view = SyncedGameObject?.GetComponent<PhotonView>();
			// Waits in 50 ms steps for the PhotonView and gives up if the object is destroyed in
			// the meantime.
			while (view == null)
			{
				await Task.Delay(50);
				if (SyncedGameObject == null)
				{
					DebugTools.LogError("[PHOTONSYNC] Already destroyed the spawned object...");
					return false;
				}
				view = SyncedGameObject.GetComponent<PhotonView>();
			}
			if (view != null)
			{
				DebugTools.Log("[PHOTONSYNC] View found.");
			}
			// Call Delegate
			OnSpawned?.Invoke(SyncedGameObject);

			int viewID = view.ViewID;

			// RPC ensures origin creates if master happens to not be the client with the room filled first.
			PhotonNetwork.InstantiateRoomObject("Photon/Prefabs/SyncObject", Vector3.zero, Quaternion.identity, 0, new object[] { viewID, id });

			return true;
		}

		[Obsolete("Add the Zen Auto Injecter script on the GameObject instead")]
		public void InjectProjectContext(GameObject netObject)
		{
			if (m_projectSceneContext == null)
			{
				// Finds the SceneContext on the ProjectInstaller's object once and caches it for
				// later calls.
				m_projectSceneContext = FindFirstObjectByType<ProjectInstaller>().GetComponent<SceneContext>();
			}
			DebugTools.LogWarning("inject net obj: " + netObject.name);
			m_projectSceneContext.Container.InjectGameObject(netObject);
		}

		public void AddListeners()
		{
			m_lobbyCallbacks.OnLeaveRoom += OnLeaveRoom;
		}

		public void RemoveListeners()
		{
			m_lobbyCallbacks.OnLeaveRoom -= OnLeaveRoom;
		}
		#endregion

		public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
		{

		}

		public class PhotonPrefabArgs
        {
			public string Prefab;
			public Vector3 Pos;
			public Quaternion Rot;
			public byte Group;
			public object[] Data;

			/// <summary>
			/// The group defaults to 0 and the instantiation data to null.
			/// </summary>
			public PhotonPrefabArgs(string prefab, Vector3 pos = new(), Quaternion rot = new(), byte group = 0, object[] data = null)
            {
				Prefab = prefab;
				Pos = pos;
				Rot = rot;
				Group = group;
				Data = data;
            }

			public static PhotonPrefabArgs FromObject(object[] prefabArgs)
            {
				// Expects exactly the five-element layout that ToObject produces, in the same
				// order; any other shape fails at the casts or the indexing.
				return new PhotonPrefabArgs((string)prefabArgs[0], (Vector3)prefabArgs[1], (Quaternion)prefabArgs[2], (byte)prefabArgs[3], (object[])prefabArgs[4]);
            }

			public object[] ToObject()
            {
				// The element order here must match FromObject.
				return new object[] { Prefab, Pos, Rot, Group, Data };
			}
        }

	}
}
