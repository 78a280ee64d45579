// Stand-in for Photon.Pun.PhotonHandler (Photon PUN 2): the hidden object whose Update delivers the queued callbacks and messages
// and runs the views' serialization each frame. Destroyed (the engine reset for the next run), it ends the client's session.
using UnityEngine;

namespace Photon.Pun
{
    internal class PhotonHandler : MonoBehaviour
    {
        private void Update()
        {
            PhotonNetwork.DispatchQueued();
            PhotonNetwork.Serialize();
        }

        private void OnDestroy() => PhotonNetwork.Shutdown();
    }
}
