/*
 * Hand provider that never reports tracking: every wrist and finger request returns false, so
 * callers zero their IK weights and leave the fingers as animated.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;
using UnityEngine;
using UnityEngine.XR;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls {
    public class SimulationAvatarHandTrackingProvider : IHandProvider {
        private InputDeviceCharacteristics m_definingCharacteristic;

        public SimulationAvatarHandTrackingProvider(InputDeviceCharacteristics definingCharacteristic) {
            m_definingCharacteristic = definingCharacteristic;
        }

        /// <summary>
        /// Identity rotation and zero position only fill the out parameters; callers act on the
        /// false result.
        /// </summary>
        public bool TrySetWristPositionAndRotation(Transform avatarWrist, out Vector3 position, out Quaternion rotation) {
            rotation = Quaternion.identity;
            position = Vector3.zero;
            return false;
        }

        public bool TrySetFingerPositionAndRotation(FingerHierachy targetJoint, HandFinger sourceFinger) {
            return false;
        }
    }
}
