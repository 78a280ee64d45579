// Stand-in for Photon.Pun.MonoBehaviourPun (Photon PUN 2): a MonoBehaviour with a cached photonView.
using UnityEngine;

namespace Photon.Pun
{
    public class MonoBehaviourPun : MonoBehaviour
    {
        private PhotonView m_pvCache;

        public PhotonView photonView => m_pvCache != null ? m_pvCache : m_pvCache = PhotonView.Get(this);
    }
}
