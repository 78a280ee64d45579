using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Networking;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Application
{
    /// <summary>
    /// The scene's shared objects. The installer adds the component-based services to this
    /// GameObject.
    /// </summary>
    public class SceneReferences : Singleton<SceneReferences>
    {
        [SerializeField] private PhotonLobby m_photonLobby;

        public PhotonLobby PhotonLobby => m_photonLobby;

        public IGameObjectLoadingService GameObjectLoadingService => GetComponent<GameObjectLoadingService>();
    }
}
