using System;
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Photon
{
    /// <summary>
    /// Sits on a window's remote network object and carries control values between clients: a value
    /// sent by name reaches every client, the sender included, through OnValueRetrieved. Values sent
    /// with serialize are also kept, latest per name, for saving the session.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonViewRPCManager : MonoBehaviour
    {
        private readonly Dictionary<string, object> m_valuesToSerialize = new Dictionary<string, object>();
        private PhotonView m_photonView;

        public event Action<string, object> OnValueRetrieved;

        public IReadOnlyDictionary<string, object> ValuesToSerialize => m_valuesToSerialize;

        private void Awake()
        {
            m_photonView = GetComponent<PhotonView>();
        }

        public void SendValueRPC(string methodName, object value, bool serialize)
        {
            m_photonView.RPC(nameof(RPC_ValueRetrieved), RpcTarget.All, methodName, value, serialize);
        }

        [PunRPC]
        private void RPC_ValueRetrieved(string methodName, object value, bool serialize)
        {
            if (serialize)
            {
                m_valuesToSerialize[methodName] = value;
            }

            OnValueRetrieved?.Invoke(methodName, value);
        }
    }
}
