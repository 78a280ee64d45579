using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.UIControls.HolowindowControls
{
    /// <summary>
    /// Sits on a window's networked object and carries its controls' values to every participant
    /// (this one included) by RPC. Values sent with serialize are kept, to be saved with the window.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonViewRPCManager : MonoBehaviour
    {
        private readonly Dictionary<string, object> m_valuesToSerialize = new Dictionary<string, object>();
        private PhotonView m_photonView;

        public event Action<string, object> OnValueRetrieved;

        public IReadOnlyDictionary<string, object> ValuesToSerialize => m_valuesToSerialize;

        private PhotonView PhotonView => m_photonView != null ? m_photonView : m_photonView = GetComponent<PhotonView>();

        public void SendValueRPC(string methodName, object value, bool serialize)
        {
            PhotonView.RPC(nameof(ReceiveValueRPC), RpcTarget.All, methodName, value, serialize);
        }

        [PunRPC]
        public void ReceiveValueRPC(string methodName, object value, bool serialize)
        {
            if (serialize)
            {
                m_valuesToSerialize[methodName] = value;
            }
            OnValueRetrieved?.Invoke(methodName, value);
        }
    }
}
