/*
 * Sends a model's blend-shape weights into a Photon stream one float at a time, in index order.
 */
using Photon.Pun;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face.Networking {
    public class FaceStreamWriter {
        public void Write(PhotonStream stream, FaceNetworkModel model) {
            for (int index = 0; index < model.BlendShapeValues.Length; index++) {
                stream.SendNext(model.BlendShapeValues[index]);
            }
        }
    }
}
