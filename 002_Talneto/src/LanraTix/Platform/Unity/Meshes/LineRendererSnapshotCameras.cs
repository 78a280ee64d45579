using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Meshes
{
    // This names are consumed from scene, so do not change the arrangement
    public class LineRendererSnapshotCameras : MonoBehaviour
    {
        /// <summary>
        /// Scene objects refer to these fields by name.
        /// </summary>
        public Camera TopCamera;
        public Camera FrontCamera;
        public Camera RightCamera;
    }
}
