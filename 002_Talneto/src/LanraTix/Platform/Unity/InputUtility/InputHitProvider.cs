using Talneto.LanraTix.Platform.Unity.ARRooms.Networking;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.InputUtility
{
    /// <summary>
    /// Pointer rays on flat-screen devices: from the camera through the mouse or touch position.
    /// </summary>
    public static class InputHitProvider
    {
        private const float k_maxDistance = 1000f;

        /// <summary>Where the user's pointer starts: the camera the user looks through, or null.</summary>
        public static Transform GetAvatarPointerStart() => Camera.main != null ? Camera.main.transform : null;

        /// <summary>Null without a camera; without a hit, the end is the ray's far point.</summary>
        public static HitData GetCameraRayPointerHitPosition()
        {
            if (Camera.main == null)
            {
                return null;
            }

            var ray = TouchControllerMouse.GetRayFromMousePosition();
            return Physics.Raycast(ray, out var hit, k_maxDistance)
                ? new HitData(hit.transform.gameObject, ray.origin, hit.point)
                : new HitData(null, ray.origin, ray.origin + ray.direction * k_maxDistance);
        }
    }
}
