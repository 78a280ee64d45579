/*
 * Drives the avatar's hands from two hand providers. During the Animator's IK pass, each wrist's
 * IK goal is set from its provider at full weight, or at zero weight when the provider reports no
 * pose. Later, in LateUpdate after animation, each provider is asked to pose the skeleton's five
 * finger chains directly. A null provider leaves its hand alone in both passes.
 */
using Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Skeleton.Hierarchies;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Controls {
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(AvatarSkeletonHierarchyComponent))]
    public class HandTracker : MonoBehaviour {
        [SerializeField]
        private Animator m_animator;

        [SerializeField]
        private AvatarSkeletonHierarchyComponent m_skeleton;

        [SerializeField]
        private Transform m_rightWristJoint;

        [SerializeField]
        private Transform m_leftWristJoint;

        public IHandProvider LeftHandTracker { get; set; }
        public IHandProvider RightHandTracker { get; set; }

        private void OnAnimatorIK() {
            MatchHand(AvatarIKGoal.RightHand, RightHandTracker);
            MatchHand(AvatarIKGoal.LeftHand, LeftHandTracker);
        }

        private void LateUpdate() {
            MatchHand(m_skeleton.RightHand, RightHandTracker);
            MatchHand(m_skeleton.LeftHand, LeftHandTracker);
        }

        /// <summary>
        /// The avatar's own wrist joint is passed to the provider, which fills in the position and
        /// rotation. Setting the weights to zero on failure returns the arm to its animation
        /// instead of holding the last goal.
        /// </summary>
        private void MatchHand(AvatarIKGoal handGoal, IHandProvider handProvider) {
            if (handProvider == null) {
                return;
            }

            var avatarWrist = handGoal == AvatarIKGoal.LeftHand ? m_leftWristJoint : m_rightWristJoint;
            if (handProvider.TrySetWristPositionAndRotation(avatarWrist, out var position, out var rotation)) {
                m_animator.SetIKRotationWeight(handGoal, 1f);
                m_animator.SetIKRotation(handGoal, rotation);
                m_animator.SetIKPositionWeight(handGoal, 1f);
                m_animator.SetIKPosition(handGoal, position);
            }
            else {
                m_animator.SetIKPositionWeight(handGoal, 0f);
                m_animator.SetIKRotationWeight(handGoal, 0f);
            }
        }

        /// <summary>
        /// Runs after the Animator has written the pose, so finger transforms set here stand for
        /// this frame. The success result of each finger call is ignored.
        /// </summary>
        private void MatchHand(LimbHierarchy skeleton, IHandProvider handProvider) {
            if (handProvider == null) {
                return;
            }

            handProvider.TrySetFingerPositionAndRotation(skeleton.Thumb, UnityEngine.XR.HandFinger.Thumb);
            handProvider.TrySetFingerPositionAndRotation(skeleton.IndexFinger, UnityEngine.XR.HandFinger.Index);
            handProvider.TrySetFingerPositionAndRotation(skeleton.MiddleFinger, UnityEngine.XR.HandFinger.Middle);
            handProvider.TrySetFingerPositionAndRotation(skeleton.RingFinger, UnityEngine.XR.HandFinger.Ring);
            handProvider.TrySetFingerPositionAndRotation(skeleton.LittleFinger, UnityEngine.XR.HandFinger.Pinky);
        }
    }
}
