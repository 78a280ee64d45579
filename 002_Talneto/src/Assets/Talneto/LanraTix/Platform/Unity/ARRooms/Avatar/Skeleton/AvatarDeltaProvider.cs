/*
 * Measures how far the avatar's current bone pose is from a received skeleton snapshot and returns
 * a fresh AvatarNetworkDelta on each call. The root is compared in world space, while head, arm
 * and finger bones are compared by their local values. Rotations become angles in degrees from 0
 * to 180, as Quaternion.Angle returns them. Positions become difference vectors from the current
 * value to the received one. Calculate fills the root fields, then the head, then the left and
 * right hands, each into the matching sub-object of the new delta, and nothing is kept between
 * calls.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Datas;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Deltas;
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton
{
    public class AvatarDeltaProvider : IAvatarDeltaProvider
    {
        public AvatarNetworkDelta Calculate(AvatarSkeletonHierarchy hierarchy, AvatarSkeletonData networkData)
        {
            var delta = new AvatarNetworkDelta();

            ReadBody(delta, networkData, hierarchy);
            ReadHead(delta.Head, networkData.Head, hierarchy.Head);
            ReadHand(delta.LeftHand, networkData.LeftArm, hierarchy.LeftArm);
            ReadHand(delta.RightHand, networkData.RightArm, hierarchy.RightArm);

            return delta;
        }

        private static void ReadBody(AvatarNetworkDelta delta, AvatarSkeletonData networkData, AvatarSkeletonHierarchy hierarchy)
        {
            // Example: a root facing along +Z, compared with a target turned 90 degrees about Y,
            // gives an Angle of 90; identical rotations give 0.
            delta.Angle = Quaternion.Angle(hierarchy.Root.rotation, networkData.WorldRotation);
            // Named Velocity but not divided by time: a root at (0,0,0) and a received position of
            // (1,0,2) give (1,0,2), the world-space offset still to travel.
            delta.Velocity = networkData.WorldPosition - hierarchy.Root.position;
        }

        private static void ReadHead(AvatarNetworkHeadDelta delta, HeadData networkData, HeadHierarchy hierarchy)
        {
            delta.Neck1Angle = Quaternion.Angle(hierarchy.Neck1Transform.localRotation, networkData.Neck1Rotation);
            delta.Neck2Angle = Quaternion.Angle(hierarchy.Neck2Transform.localRotation, networkData.Neck2Rotation);
            delta.HeadAngle = Quaternion.Angle(hierarchy.HeadTransform.localRotation, networkData.HeadRotation);
        }

        /// <summary>
        /// The arm results go into the delta's Wrist member, which receives the values for all
        /// three arm bones.
        /// </summary>
        private void ReadHand(AvatarNetworkHandDelta delta, LimbData networkData, LimbHierarchy hierarchy)
        {
            CalculateArm(delta.Wrist, networkData.Arm, hierarchy.Arm);
            CalculateFinger(delta.Thumb, networkData.Thumb, hierarchy.Thumb);
            CalculateFinger(delta.IndexFinger, networkData.IndexFinger, hierarchy.IndexFinger);
            CalculateFinger(delta.MiddleFinger, networkData.MiddleFinger, hierarchy.MiddleFinger);
            CalculateFinger(delta.RingFinger, networkData.RingFinger, hierarchy.RingFinger);
            CalculateFinger(delta.LittleFinger, networkData.LittleFinger, hierarchy.LittleFinger);
        }

        private static void CalculateArm(AvatarNetworkArmDelta delta, ArmData networkData, ArmHierarchy hierarchy)
        {
            delta.UpperArmAngle = Quaternion.Angle(hierarchy.UpperArmTransform.localRotation, networkData.UpperArmLocalRotation);
            // Target minus current, so the vector points from where the bone is now to where the
            // data places it; it is zero when they match.
            delta.UpperArmVelocity = networkData.UpperArmLocalPosition - hierarchy.UpperArmTransform.localPosition;

            delta.LowerArmAngle = Quaternion.Angle(hierarchy.LowerArmTransform.localRotation, networkData.LowerArmLocalRotation);
            delta.LowerArmVelocity = networkData.LowerArmLocalPosition - hierarchy.LowerArmTransform.localPosition;

            delta.WristAngle = Quaternion.Angle(hierarchy.WristTransform.localRotation, networkData.WristLocalRotation);
            delta.WristVelocity = networkData.WristLocalPosition - hierarchy.WristTransform.localPosition;
        }

        /// <summary>
        /// Fingers are compared by rotation only, so the finger positions in the data do not affect
        /// the delta.
        /// </summary>
        private void CalculateFinger(AvatarNetworkFingerDelta delta, FingerData networkData, FingerHierachy hierarchy)
        {
            delta.MetacarpalAngle = Quaternion.Angle(hierarchy.Metacarpal.localRotation, networkData.MetacarpalRotation);
            delta.ProximalAngle = Quaternion.Angle(hierarchy.Proximal.localRotation, networkData.ProximalRotation);
            delta.IntermediateAngle = Quaternion.Angle(hierarchy.Intermediate.localRotation, networkData.IntermediateRotation);
            delta.DistalAngle = Quaternion.Angle(hierarchy.Distal.localRotation, networkData.DistalRotation);
        }
    }
}
