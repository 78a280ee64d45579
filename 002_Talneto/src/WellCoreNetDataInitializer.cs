using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.WellCores;
using Talneto.LanraTix.Geology.MRTK.Tools;
using Talneto.LanraTix.Geology.Unity.Enums;
using Talneto.LanraTix.Geology.Unity.Factories;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Application;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Photon;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using Photon.Pun;
using Zenject;
using UnityEngine;

/// <summary>
/// This MonoBehaviour is used for syncing a remote core with the local person and scene.
/// If a core is remoted and snapped into a well or moved to another spot, this behaviour will be activated on the remote persons device and will give all the table logic to the remote core.
/// </summary>
public class WellCoreNetDataInitializer : MonoBehaviour, IPunInstantiateMagicCallback
{
    #region Public Properties
    
    /// <summary>
    /// The well core gameobject that this behaviour is initialized on, if any.
    /// </summary>
    public GameObject SpawnedCore { get; private set; }
    #endregion

    #region Private
    
    private object[] m_syncData;

    [Inject]
    private IProjectService m_projectService;

    [Inject]
    public WellCoreTableTool tableTool;
    private WellCoreItem m_tableItem;

    private WellCoreItemBehaviour m_behaviour;
    #endregion

    #region Remote init

    public async void OnPhotonInstantiate(PhotonMessageInfo info)
    {
        // The Photon instantiation data holds the texture loader id at index 0 and the
        // WellCoreImageFormat at index 1.
        OnInstantiate(info.photonView.InstantiationData);
    }

    public async void OnInstantiate(object[] syncData)
    {
        await WaitProjectReady();
        // The context is injected only after the project is ready, because the [Inject] fields
        // need the project services to exist.
        PhotonRoom.room.PhotonSyncService.InjectProjectContext(gameObject);
        m_syncData = syncData;
        // The array is read without a length check, so senders must always supply both entries in
        // this order.
        Init((string) m_syncData[0], (WellCoreImageFormat)m_syncData[1]);
    }

    // Injecting the project is not working for Remoted Wellcores
    // They are spawned right after loading the room
    // We wait for the project service to be instantiated before calling
    // the init.
    // Note that if the project is the only scene in the room it won't work.
    // Since the project might not have been loaded at all.

    private async Task WaitProjectReady()
    {
        // GetService is polled every 100 ms until the project service exists, then again until its
        // view model is loaded. With no project this never completes.
        while (m_projectService == null)
        {
            m_projectService = ServiceContainer.Instance.GetService<IProjectService>();
            await Task.Delay(100);
        }

        while (m_projectService.ProjectViewModel == null)
        {
            await Task.Delay(100);
        }
    }

    /// <summary>
    /// Init with the textureloaderId from <see cref="IWellCoreTextureLoader"/>. This will create a well core behaviour and give it to the remote core / this network behaviour.
    /// </summary>
    /// <param name="textureLoaderId"></param>
    /// <param name="format"></param>
    public async void Init(string textureLoaderId, WellCoreImageFormat format)
    {
        // The texture id is resolved to the table item first, because the model factory and the
        // network id both depend on it.
        m_tableItem = await tableTool.Table.GetItemFromTextureId(textureLoaderId, format);
        GameObject wellCore = tableTool.Table.WellCoreModelFactory.Create(m_tableItem);
        wellCore.GetComponent<WellCoreItemBehaviour>().OnItemVisible(true);
        wellCore.name += "[Remoted]";
        wellCore.transform.SetParent(m_projectService.Space3D.transform);
        PhotonLocalTransform localTransform = wellCore.AddComponent<PhotonLocalTransform>();
        wellCore.AddComponent<LinkedOwnerShipHandler>();
        // The id comes from the image, so every client gives the same core the same transform id.
        localTransform.UniqueID = WellCoreNetworkObjectFactory.GetId(m_tableItem.Image);
        // The spawned core copies the pose of this network object.
        localTransform.transform.position = transform.position;
        localTransform.transform.rotation = transform.rotation;
        SpawnedCore = wellCore;
        Init(wellCore, localTransform);
    }
    
    /// <summary>
    /// Init and give the remote core on to the scene. Then destroy this behaviour since it no longer needs to remote sync data.
    /// </summary>
    /// <param name="wellCore"></param>
    /// <param name="local"></param>
    private async void Init(GameObject wellCore, PhotonLocalTransform local)
    {
        if (tableTool == null)
        {
            DebugTools.LogError("No table tool found. Could not add remoted core.");
            return;
        }
        if (wellCore == null)
        {
            DebugTools.LogError("Remote core gameobject was destroyed while trying to attach to local");
            return;
        }
        // Any earlier behaviour's destroy handler is removed before the new one is attached, so a
        // reinit never leaves two subscriptions.
        RemoveBehaviourListeners();
        m_behaviour = wellCore.GetComponent <WellCoreItemBehaviour>();
        m_behaviour.OnObjectDestroyed += OnDestroyedLocal;
        tableTool.Table.AddRemotedBehaviour(m_behaviour);
        // The behaviour is flagged as remote only after it has been added to the table.
        m_behaviour.IsRemoteAndInit = true;
        
        WellCoreTableItemBehaviour tableBehaviour = tableTool.Table.GetBehaviour(m_behaviour.Item).FirstOrDefault();
        if (tableBehaviour == null)
        {
            return;
        }
        
        PhotonSyncTransform mover = GetComponent<PhotonSyncTransform>();
        // Network sync is paused while the pick-up animation runs and for a further second, so
        // incoming transforms do not override the animated move.
        mover.SetSync(false);
        await tableBehaviour.DoAnimatePickUp(wellCore.transform, tableBehaviour.transform.position, tableBehaviour.transform.rotation);
        await Task.Delay(1000);
        mover.SetSync(true);
    }

    #endregion

    #region Destruction

    private void RemoveBehaviourListeners()
    {
        if (m_behaviour == null)
        {
            return;
        }
        m_behaviour.OnObjectDestroyed -= OnDestroyedLocal;
    }

    private void OnDestroyedLocal()
    {
        // Guards against this network object already being destroyed when the local core is
        // removed.
        if (gameObject == null)
        {
            return;
        }
        DebugTools.LogError("local object for remote core destoryed, removing net part.");
        Destroy(gameObject);
    }
    
    private void OnDestroy()
    {
        RemoveBehaviourListeners();

        SceneReferences sceneReferences = Singleton<SceneReferences>.Instance;
        
        // Without a live lobby connection there is nothing to hand back, so the table is left
        // untouched.
        if (!(sceneReferences?.PhotonLobby?.IsConnected ?? false))
        {
            return;
        }
        
        DebugTools.Log("network ondestroy on core " + m_behaviour?.Item?.Core?.Name);
        if (tableTool == null)
        {
            DebugTools.LogError("No table tool found.");
            return;
        }
        // The table item goes back to the table at this object's transform along with its
        // behaviour.
        tableTool.Table.ReturnFromNetDestroyed(m_tableItem, transform, m_behaviour);
    }
    #endregion
}
