// Stand-in for UnityEngine.XR.ARFoundation.ARRaycastManager (AR Foundation): casts against the planes of the
// ARPlaneManager beside it (active ones; PlaneWithinPolygon: inside the plane's size), nearest first. A screen point
// is cast from the XROrigin's camera.
using System.Collections.Generic;
using System.Linq;
using Unity.XR.CoreUtils;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public class ARRaycastManager : MonoBehaviour
    {
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            var camera = GetComponent<XROrigin>()?.Camera;
            if (camera == null) { hitResults?.Clear(); return false; }
            return Raycast(camera.ScreenPointToRay(screenPoint), hitResults, trackableTypes);
        }

        public bool Raycast(Ray ray, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            hitResults?.Clear();
            var planes = GetComponent<ARPlaneManager>()?.trackables.Where(p => p.gameObject.activeInHierarchy) ?? Enumerable.Empty<ARPlane>();
            var hits = new List<ARRaycastHit>();
            foreach (var plane in planes)
            {
                if (!new Plane(plane.normal, plane.center).Raycast(ray, out var distance)) continue;
                var point = ray.GetPoint(distance);
                var local = plane.transform.InverseTransformPoint(point);
                // Only the PlaneWithinPolygon flag is honoured, and it tests the plane's
                // rectangular size rather than its boundary polygon; other trackable type flags
                // are ignored, so planes are always hit.
                if ((trackableTypes & TrackableType.PlaneWithinPolygon) != 0 && (Mathf.Abs(local.x) > plane.size.x / 2 || Mathf.Abs(local.z) > plane.size.y / 2)) continue;
                hits.Add(new ARRaycastHit { pose = new Pose(point, plane.transform.rotation), distance = distance, trackable = plane });
            }
            hitResults?.AddRange(hits.OrderBy(h => h.distance));
            return hits.Count > 0;
        }
    }
}
