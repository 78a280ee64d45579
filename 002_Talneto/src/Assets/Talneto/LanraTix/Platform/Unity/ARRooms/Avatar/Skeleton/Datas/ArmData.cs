using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas
{
    /// <summary>
    /// Local (parent-relative) pose of the three arm joints, as read from or written to the network
    /// stream.
    /// </summary>
    public class ArmData
    {
        /// <summary>
        /// Arm local position
        /// </summary>
        public Vector3 UpperArmLocalPosition;

        /// <summary>
        /// Arm local rotation
        /// </summary>
        public Quaternion UpperArmLocalRotation;

        /// <summary>
        /// Forearm local position
        /// </summary>
        public Vector3 LowerArmLocalPosition;

        /// <summary>
        /// Forearm local rotation
        /// </summary>
        public Quaternion LowerArmLocalRotation;

        /// <summary>
        /// Wrist local position.
        /// </summary>
        public Vector3 WristLocalPosition;

        /// <summary>
        /// Wrist local rotation
        /// </summary>
        public Quaternion WristLocalRotation;
    }
}
