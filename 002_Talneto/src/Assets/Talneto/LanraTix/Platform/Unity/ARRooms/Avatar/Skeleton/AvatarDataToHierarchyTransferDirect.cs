/*
 * Copies a skeleton snapshot straight onto the avatar's bone transforms in the same frame as the
 * call, with no blending. Transfer walks the head, then the left limb, then the right limb, and
 * each limb does its arm bones and then its five fingers. It writes the same fields that
 * AvatarSkeletonDataProvider reads, so a pose captured from one hierarchy can be applied to
 * another hierarchy of the same shape.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton
{
    public class AvatarDataToHierarchyTransferDirect : IAvatarDataToHierarchyTransfer
    {
        public void Transfer(AvatarSkeletonData data, AvatarSkeletonHierarchy hierarchy, float dt)
        {
            TransferHead(data.Head, hierarchy.Head, dt);
            TransferHand(data.LeftArm, hierarchy.LeftArm, dt);
            TransferHand(data.RightArm, hierarchy.RightArm, dt);
        }

        /// <summary>
        /// Neck and head carry rotations only, so their positions stay whatever the rig already
        /// has.
        /// </summary>
        private static void TransferHead(HeadData data, HeadHierarchy hierarchy, float dt)
        {
            hierarchy.Neck1Transform.localRotation = data.Neck1Rotation;
            hierarchy.Neck2Transform.localRotation = data.Neck2Rotation;
            hierarchy.HeadTransform.localRotation = data.HeadRotation;
        }

        private void TransferHand(LimbData data, LimbHierarchy hierarchy, float dt)
        {
            TransferArm(data.Arm, hierarchy.Arm, dt);
            TransferFinger(data.Thumb, hierarchy.Thumb, dt);
            TransferFinger(data.IndexFinger, hierarchy.IndexFinger, dt);
            TransferFinger(data.MiddleFinger, hierarchy.MiddleFinger, dt);
            TransferFinger(data.RingFinger, hierarchy.RingFinger, dt);
            TransferFinger(data.LittleFinger, hierarchy.LittleFinger, dt);
        }

        /// <summary>
        /// Each value is local, relative to the bone's parent, so the order of these writes does
        /// not change the final pose.
        /// </summary>
        private static void TransferArm(ArmData data, ArmHierarchy hierarchy, float dt)
        {
            hierarchy.UpperArmTransform.localPosition = data.UpperArmLocalPosition;
            hierarchy.UpperArmTransform.localRotation = data.UpperArmLocalRotation;

            hierarchy.LowerArmTransform.localPosition = data.LowerArmLocalPosition;
            hierarchy.LowerArmTransform.localRotation = data.LowerArmLocalRotation;

            hierarchy.WristTransform.localPosition = data.WristLocalPosition;
            hierarchy.WristTransform.localRotation = data.WristLocalRotation;
        }

        /// <summary>
        /// Fingers get local rotations only; the finger positions held in FingerData leave the
        /// bones as they are.
        /// </summary>
        private void TransferFinger(FingerData data, FingerHierachy hierarchy, float dt)
        {
            hierarchy.Metacarpal.localRotation = data.MetacarpalRotation;
            hierarchy.Proximal.localRotation = data.ProximalRotation;
            hierarchy.Intermediate.localRotation = data.IntermediateRotation;
            hierarchy.Distal.localRotation = data.DistalRotation;
        }
    }
}
