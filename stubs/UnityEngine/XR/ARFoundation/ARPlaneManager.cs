// Stand-in for UnityEngine.XR.ARFoundation.ARPlaneManager (AR Foundation): no AR device, so it holds only the planes
// reported to it (AddPlane, as a device's plane detection would), each a child object posed on its plane (up = normal).
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public class ARPlaneManager : MonoBehaviour
    {
        private readonly List<ARPlane> m_Planes = new List<ARPlane>();
        public PlaneDetectionMode requestedDetectionMode { get; set; } = PlaneDetectionMode.Horizontal;
        public TrackableCollection<ARPlane> trackables => new TrackableCollection<ARPlane>(m_Planes);

        public ARPlane AddPlane(Vector3 center, Quaternion rotation, PlaneAlignment alignment, Vector2 size)
        {
            var plane = new GameObject("ARPlane").AddComponent<ARPlane>();
            plane.transform.SetParent(transform, false);
            plane.transform.SetPositionAndRotation(center, rotation);
            plane.alignment = alignment;
            plane.size = size;
            m_Planes.Add(plane);
            return plane;
        }
    }
}
