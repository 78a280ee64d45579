// Stand-in for UnityEngine.XR.ARFoundation.ARRaycastManager (AR Foundation): no AR device, so raycasts hit nothing.
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public class ARRaycastManager : MonoBehaviour
    {
        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            hitResults?.Clear();
            return false;
        }

        public bool Raycast(Ray ray, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            hitResults?.Clear();
            return false;
        }
    }
}
