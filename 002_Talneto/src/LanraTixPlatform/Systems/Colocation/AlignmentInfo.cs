/*
 * Immutable position and rotation, built by NotifyAlignmentChanged and passed to
 * ColocationAlignmentUpdated listeners.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Colocation
{
    public readonly struct AlignmentInfo
    {
        public readonly Vector3 NewPosition;
        public readonly Quaternion NewRotation;

        public AlignmentInfo(Vector3 position, Quaternion rotation)
        {
            NewPosition = position;
            NewRotation = rotation;
        }
    }
}
