/*
 * Photon observer that writes the current face model's weights into the stream when Photon
 * serializes this view on the owning client. Update replaces the model with a new one each frame.
 * OnPhotonSerializeView writes nothing unless a PhotonView was found and a model exists.
 */
using Photon.Pun;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face.Networking {
    public class FaceNetworkingSender : MonoBehaviour, IPunObservable {
        private PhotonView m_photonView;

        private FaceNetworkModel m_model;

        private static readonly FaceStreamWriter Writer = new FaceStreamWriter();

        public void Start() {
            m_photonView = GetComponent<PhotonView>();

            if (m_photonView == null) {
                Debug.LogError("Photon view not found");
            }
        }

        public void Update() {
            TransferBlendShapes();
        }

        private void TransferBlendShapes() {
            m_model = new FaceNetworkModel();
        }

        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
            if (stream.IsWriting && m_photonView != null && m_photonView.IsMine && m_model != null) {
                Writer.Write(stream, m_model);
            }
        }
    }
}
