// Stand-in for UnityEngine.XR.ARFoundation.ARPlane (AR Foundation): a detected plane.
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public class ARPlane : ARTrackable
    {
        public PlaneAlignment alignment { get; internal set; }
        public Vector3 normal => transform.up;
        public Vector3 center => transform.position;
        public Vector2 size { get; internal set; }
    }
}
