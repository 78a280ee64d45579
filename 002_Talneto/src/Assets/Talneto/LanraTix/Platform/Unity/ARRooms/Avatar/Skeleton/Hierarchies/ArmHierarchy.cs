/*
 * Holds the three arm bone transforms that the skeleton readers, writers and delta code access by
 * field.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies
{
    public class ArmHierarchy
    {
        public Transform UpperArmTransform;
        public Transform LowerArmTransform;
        public Transform WristTransform;
    }
}
