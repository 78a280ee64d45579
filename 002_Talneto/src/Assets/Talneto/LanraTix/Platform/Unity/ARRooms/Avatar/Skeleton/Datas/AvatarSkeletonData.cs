using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas
{
    /// <summary>
    /// One full pose snapshot: root world pose plus head and both limbs. Sub-objects are created up
    /// front so readers can fill them in place.
    /// </summary>
    public class AvatarSkeletonData
    {
        /// <summary>
        /// The root world position
        /// </summary>
        public Vector3 WorldPosition;

        /// <summary>
        /// The root world rotation
        /// </summary>
        public Quaternion WorldRotation;

        /// <summary>
        /// The head data
        /// </summary>
        public HeadData Head = new();

        /// <summary>
        /// Left hand data
        /// </summary>
        public LimbData LeftArm = new();

        /// <summary>
        /// Right hand data
        /// </summary>
        public LimbData RightArm = new();
    }
}
