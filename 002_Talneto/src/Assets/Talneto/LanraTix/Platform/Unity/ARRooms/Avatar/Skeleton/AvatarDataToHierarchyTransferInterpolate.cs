/*
 * Moves the avatar's bones toward a received skeleton pose over time with DOTween instead of
 * setting them at once. Transfer walks the head, both limbs, the arm bones and the fingers in the
 * same order as the direct variant. Each bone gets a fresh tween lasting dt seconds toward its
 * target local rotation, and arm and finger bones also get one toward their local position.
 * Calling Transfer again before those tweens finish cancels them and starts new ones from wherever
 * the bones are now, so the avatar glides from sample to sample.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;
using DG.Tweening;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton
{
    public class AvatarDataToHierarchyTransferInterpolate : IAvatarDataToHierarchyTransfer
    {
        public void Transfer(AvatarSkeletonData data, AvatarSkeletonHierarchy hierarchy, float dt)
        {
            TransferHead(data.Head, hierarchy.Head, dt);
            TransferHand(data.LeftArm, hierarchy.LeftArm, dt);
            TransferHand(data.RightArm, hierarchy.RightArm, dt);
        }

        private void TransferHead(HeadData targetData, HeadHierarchy hierarchy, float dt)
        {
            Rotate(hierarchy.Neck1Transform, targetData.Neck1Rotation, dt);
            Rotate(hierarchy.Neck2Transform, targetData.Neck2Rotation, dt);
            Rotate(hierarchy.HeadTransform, targetData.HeadRotation, dt);
        }

        private void TransferHand(LimbData targetData, LimbHierarchy hierarchy, float dt)
        {
            TransferArm(targetData.Arm, hierarchy.Arm, dt);
            TransferFinger(targetData.Thumb, hierarchy.Thumb, dt);
            TransferFinger(targetData.IndexFinger, hierarchy.IndexFinger, dt);
            TransferFinger(targetData.MiddleFinger, hierarchy.MiddleFinger, dt);
            TransferFinger(targetData.RingFinger, hierarchy.RingFinger, dt);
            TransferFinger(targetData.LittleFinger, hierarchy.LittleFinger, dt);
        }

        private void TransferArm(ArmData targetData, ArmHierarchy hierarchy, float dt)
        {
            RotateAndMove(hierarchy.UpperArmTransform, targetData.UpperArmLocalRotation, targetData.UpperArmLocalPosition, dt);
            RotateAndMove(hierarchy.LowerArmTransform, targetData.LowerArmLocalRotation, targetData.LowerArmLocalPosition, dt);
            RotateAndMove(hierarchy.WristTransform, targetData.WristLocalRotation, targetData.WristLocalPosition, dt);
        }

        private void TransferFinger(FingerData networkData, FingerHierachy hierarchy, float dt)
        {
            RotateAndMove(hierarchy.Metacarpal, networkData.MetacarpalRotation, networkData.MetacarpalPosition, dt);
            RotateAndMove(hierarchy.Proximal, networkData.ProximalRotation, networkData.ProximalPosition, dt);
            RotateAndMove(hierarchy.Intermediate, networkData.IntermediateRotation, networkData.IntermediatePosition, dt);
            RotateAndMove(hierarchy.Distal, networkData.DistalRotation, networkData.DistalPosition, dt);
        }

        /// <summary>
        /// A missing bone is skipped, so a rig that lacks one of these joints still animates the
        /// rest.
        /// </summary>
        private static void Rotate(Transform bone, Quaternion localRotation, float dt)
        {
            if (bone == null)
            {
                return;
            }

            // Kills any tween still running on this bone without completing it. The previous
            // target is dropped, and the new tween starts from the current, partly blended
            // rotation instead of two tweens fighting over the bone.
            bone.DOKill();
            // SetLink ties the tween to the bone's GameObject, so destroying the avatar also kills
            // the tween. Example: with dt 0.1 the bone reaches its target 0.1 s later, unless
            // another call comes first.
            bone.DOLocalRotateQuaternion(localRotation, dt).SetLink(bone.gameObject);
        }

        private static void RotateAndMove(Transform bone, Quaternion localRotation, Vector3 localPosition, float dt)
        {
            if (bone == null)
            {
                return;
            }

            // The kill must come before both new tweens; placed between them, it would cancel the
            // rotation tween just created.
            bone.DOKill();
            bone.DOLocalRotateQuaternion(localRotation, dt).SetLink(bone.gameObject);
            bone.DOLocalMove(localPosition, dt).SetLink(bone.gameObject);
        }
    }
}
