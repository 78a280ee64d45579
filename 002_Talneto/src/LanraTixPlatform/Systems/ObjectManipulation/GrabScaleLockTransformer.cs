/*
 * Keeps the chosen scale axes at the localScale recorded on OnGrab and takes the remaining axes
 * from the proposed pose.
 */
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class GrabScaleLockTransformer : CustomTransformer
    {
        public AxisFlags RestrictedAxis;

        private Vector3 m_initialScale;

        public override void OnGrab()
        {
            m_initialScale = transform.localScale;
        }

        public override void ProcessTransform(ref TransformPose transformPose)
        {
            // Example: with X restricted, an initial scale of (1,1,1) and a proposed scale of
            // (2,3,4) give (1,3,4).
            float x = RestrictedAxis.HasFlag(AxisFlags.X) ? m_initialScale.x : transformPose.Scale.x;
            float y = RestrictedAxis.HasFlag(AxisFlags.Y) ? m_initialScale.y : transformPose.Scale.y;
            float z = RestrictedAxis.HasFlag(AxisFlags.Z) ? m_initialScale.z : transformPose.Scale.z;

            Vector3 v = new Vector3(x, y, z);
            transformPose.Scale = v;
        }
    }
}
