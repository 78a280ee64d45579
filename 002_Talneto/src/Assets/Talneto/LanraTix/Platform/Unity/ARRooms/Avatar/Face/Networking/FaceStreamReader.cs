/*
 * Rebuilds a face model by reading fifteen floats from a Photon stream, in the order
 * FaceStreamWriter sent them.
 */
using Photon.Pun;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face.Networking {
    public class FaceStreamReader {
        public FaceNetworkModel Read(PhotonStream stream) {
            var model = new FaceNetworkModel();

            for (int index = 0; index < model.BlendShapeValues.Length; index++) {
                model.BlendShapeValues[index] = (float) stream.ReceiveNext();
            }

            return model;
        }
    }
}
