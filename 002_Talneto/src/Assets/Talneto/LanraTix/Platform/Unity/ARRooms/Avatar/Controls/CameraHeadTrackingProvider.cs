/*
 * Supplies the main camera's transform as the head to track, or null when no main camera exists.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls {
    public class CameraHeadTrackingProvider : IHeadTrackingProvider {
        public Transform GetHead() {
            if (Camera.main == null) {
                return null;
            }
            
            return Camera.main.transform;
        }
    }
}
