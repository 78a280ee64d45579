/*
 * Holds one frame of fifteen face blend-shape weights for network transfer.
 */
namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Face.Networking {
    public class FaceNetworkModel {
        public const int IndexSize = 15;

        public float[] BlendShapeValues { get; set; } = new float[IndexSize];
    }
}
