/*
 * Captures the avatar's current pose from its bone transforms into an AvatarSkeletonData, the
 * structure the transfer classes later apply to a hierarchy. GetData writes into the data object
 * it is given and returns that same instance, so the caller's object is overwritten rather than
 * copied and can be reused frame after frame. The root is read in world space, while neck, head,
 * arm and finger bones are read as values local to their parents. The steps run root, head, left
 * limb, right limb, and each limb does its arm bones and then its five fingers.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton
{
    public class AvatarSkeletonDataProvider : IAvatarSkeletonDataProvider
    {
        public AvatarSkeletonData GetData(AvatarSkeletonHierarchy hierarchy, AvatarSkeletonData data)
        {
            TransformRoot(data, hierarchy);
            TransferHead(hierarchy.Root, data, hierarchy);
            TransferLimb(hierarchy.Root, hierarchy.LeftArm, data.LeftArm, AvatarIKGoal.LeftHand);
            TransferLimb(hierarchy.Root, hierarchy.RightArm, data.RightArm, AvatarIKGoal.RightHand);
            return data;
        }

        private void TransferHead(Transform root, AvatarSkeletonData data, AvatarSkeletonHierarchy hierarchy)
        {
            var headHierarchy = hierarchy.Head;

            // Only rotations are captured for the neck and head, matching what the transfer and
            // delta classes use for them.
            data.Head.Neck1Rotation = headHierarchy.Neck1Transform.localRotation;
            data.Head.Neck2Rotation = headHierarchy.Neck2Transform.localRotation;
            data.Head.HeadRotation = headHierarchy.HeadTransform.localRotation;
        }

        private void TransformRoot(AvatarSkeletonData data, AvatarSkeletonHierarchy hierarchy)
        {
            // These are the world values that AvatarDeltaProvider later compares against
            // Root.position and Root.rotation.
            data.WorldPosition = hierarchy.Root.transform.position;
            data.WorldRotation = hierarchy.Root.transform.rotation;
        }

        private void TransferLimb(Transform root, LimbHierarchy hierarchy, LimbData data, AvatarIKGoal ikGoal)
        {
            TransferArm(root, hierarchy.Arm, data.Arm, ikGoal);
            
            TransferFinger(hierarchy.Thumb, data.Thumb);
            TransferFinger(hierarchy.IndexFinger, data.IndexFinger);
            TransferFinger(hierarchy.MiddleFinger, data.MiddleFinger);
            TransferFinger(hierarchy.RingFinger, data.RingFinger);
            TransferFinger(hierarchy.LittleFinger, data.LittleFinger);
        }

        private void TransferArm(Transform root, ArmHierarchy hierarchy, ArmData data, AvatarIKGoal ikGoal)
        {
            // Arm bones store local position as well as rotation, since both transfer classes
            // write both back.
            data.UpperArmLocalPosition = hierarchy.UpperArmTransform.localPosition;
            data.UpperArmLocalRotation = hierarchy.UpperArmTransform.localRotation;

            data.LowerArmLocalPosition = hierarchy.LowerArmTransform.localPosition;
            data.LowerArmLocalRotation = hierarchy.LowerArmTransform.localRotation;

            data.WristLocalPosition = hierarchy.WristTransform.localPosition;
            data.WristLocalRotation = hierarchy.WristTransform.localRotation;
        }

        /// <summary>
        /// Fingers record local positions too; the interpolating transfer applies them, while the
        /// direct transfer and the delta use only the rotations.
        /// </summary>
        private static void TransferFinger(FingerHierachy hierarchy, FingerData data)
        {
            data.MetacarpalRotation = hierarchy.Metacarpal.localRotation;
            data.ProximalRotation = hierarchy.Proximal.localRotation;
            data.IntermediateRotation = hierarchy.Intermediate.localRotation;
            data.DistalRotation = hierarchy.Distal.localRotation;

            data.MetacarpalPosition = hierarchy.Metacarpal.localPosition;
            data.ProximalPosition = hierarchy.Proximal.localPosition;
            data.IntermediatePosition = hierarchy.Intermediate.localPosition;
            data.DistalPosition = hierarchy.Distal.localPosition;
        }
    }
}
