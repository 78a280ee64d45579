/*
 * Pins the chosen axes of a grabbed object's position to the values recorded on OnGrab and lets
 * the other axes follow the proposed pose. In local space, the proposed world position is mapped
 * into the parent's space, filtered there, and mapped back, so that mode needs a parent transform.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class GrabPositionLockTransformer : CustomTransformer
    {
        public AxisFlags RestrictedAxis;
        public bool UseLocalSpace;
        
        /// <summary>
        /// World and local start positions are both recorded so UseLocalSpace can be switched after
        /// the grab starts.
        /// </summary>
        private Vector3 m_initialPosition;
        private Vector3 m_initialLocalPosition;

        public override void OnGrab()
        {
            m_initialPosition = transform.position;
            m_initialLocalPosition = transform.localPosition;
        }

        public override void ProcessTransform(ref TransformPose transformPose)
        {
            Vector3 initialPose = UseLocalSpace ? m_initialLocalPosition : m_initialPosition;
            // transform.parent must exist when UseLocalSpace is true.
            Vector3 currentPose = UseLocalSpace ? transform.parent.InverseTransformPoint(transformPose.Position) : transformPose.Position;
            
            // Example: with RestrictedAxis Y, start (1,2,3) and proposed (4,5,6), the result is
            // (4,2,6).
            float x = RestrictedAxis.HasFlag(AxisFlags.X) ? initialPose.x : currentPose.x;
            float y = RestrictedAxis.HasFlag(AxisFlags.Y) ? initialPose.y : currentPose.y;
            float z = RestrictedAxis.HasFlag(AxisFlags.Z) ? initialPose.z : currentPose.z;

            Vector3 v = new Vector3(x, y, z);
            transformPose.Position = UseLocalSpace ? transform.parent.TransformPoint(v) : v;
        }
    }
}
