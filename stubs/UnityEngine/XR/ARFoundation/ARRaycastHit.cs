// Stand-in for UnityEngine.XR.ARFoundation.ARRaycastHit (AR Foundation): a hit of an AR raycast.
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine.XR.ARFoundation
{
    public struct ARRaycastHit
    {
        public Pose pose { get; internal set; }
        public float distance { get; internal set; }
        public ARTrackable trackable { get; internal set; }
    }
}
