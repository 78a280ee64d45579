/*
 * Binds two serialized buttons to the connection service taken from the shared service container:
 * the first asks it to reconnect to the last known room, the second to disconnect. Listeners are
 * added in Awake, once the service is resolved, and OnDestroy removes every runtime listener from
 * both buttons.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.MRTK.UIControls
{
    public class ConnectionPanelHandler : MonoBehaviour
    {
        [SerializeField]
        private Button Connect;
        [SerializeField]
        private Button Disconnect;
        private IPhotonConnectionService m_photonConnection;

        private void Awake()
        {
            m_photonConnection = ServiceContainer.Instance.GetService<IPhotonConnectionService>();
            AddListeners();
        }

        private void AddListeners()
        {
            Connect.onClick.AddListener(() =>
            {
                m_photonConnection.ReconnectToLastKnownRoom();
            });

            Disconnect.onClick.AddListener(() =>
            {
                m_photonConnection.Disconnect();
            });
        }

        private void RemoveListeners()
        {
            Connect.onClick.RemoveAllListeners();
            Disconnect.onClick.RemoveAllListeners();
        }

        private void OnDestroy()
        {
            RemoveListeners();
        }
    }
}
