// Stand-in for UnityEngine.XR.ARFoundation.ARPlaneManager (AR Foundation): no AR device, so no planes are found.
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public class ARPlaneManager : MonoBehaviour
    {
        private readonly List<ARPlane> m_Planes = new List<ARPlane>();
        public PlaneDetectionMode requestedDetectionMode { get; set; } = PlaneDetectionMode.Horizontal;
        public TrackableCollection<ARPlane> trackables => new TrackableCollection<ARPlane>(m_Planes);
    }
}
