/*
 * Start logs an error and returns when PhotonNetwork is not connected; when connected, it does
 * nothing.
 */
using Photon.Pun;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Photon.Prototyping
{
    public class Testroom : MonoBehaviour
    {
        private void Start()
        {
            if (!PhotonNetwork.IsConnected)
            {
                Debug.LogError("Not connected");
                return;
            }
        }
    }
}
