/*
 * An ILanraTixInteractor for tests whose ray runs from Origin, by default (0, 1.6, -1), toward
 * Point on Target. It is never grabbing and never over UI, and it reports positions on an object
 * only while Target is set.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Systems.ObjectManipulation;
using UnityEngine;

namespace Tests.Tools
{
    // The user's desktop ray (the mouse's, as the rig's ray and its click-and-hold detector take it), resting on a point
    // of a target object.
    public sealed class Pointer : ILanraTixInteractor
    {
        public GameObject Target;
        public Vector3 Point, Origin = new Vector3(0, 1.6f, -1);
        public LanraTixHandedness LanraTixHandedness => LanraTixHandedness.Middle;
        public bool IsGrabbing => false;
        public bool IsOverUI => false;
        public bool TryGetTargetGameObject(out GameObject targetGameObject) => (targetGameObject = Target) != null;
        /// <summary>
        /// Point is written even when there is no Target; only the return value says whether it
        /// lies on an object.
        /// </summary>
        public bool TryGetPointerPositionOnObject(out Vector3 pointerPosition) { pointerPosition = Point; return Target != null; }
        public bool TryGetPointerPositionAndNormalOnObject(out Vector3 pointerPosition, out Vector3 pointerNormal) { pointerNormal = Vector3.up; return TryGetPointerPositionOnObject(out pointerPosition); }
        /// <summary>
        /// No RaycastHit is ever given, so callers must rely on the target and point methods
        /// instead.
        /// </summary>
        public bool TryGetRaycastHit(out RaycastHit raycastHit) { raycastHit = default; return false; }
        public Vector3 GlobalPosition => Origin;
        public Quaternion GlobalRotation => Quaternion.LookRotation(GetDirection());
        public Vector3 GetDirection() => (Point - Origin).normalized;
        public Vector3 GetRaycastOrigin() => Origin;
    }
}
