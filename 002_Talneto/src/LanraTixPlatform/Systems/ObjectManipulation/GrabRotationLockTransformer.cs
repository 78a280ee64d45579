using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// Removes rotation around chosen axes, measured against the rotation captured on OnGrab. The
    /// code computes the change from the initial rotation, zeroes the flagged Euler components of
    /// that change, and reapplies it in the same multiplication order it was extracted with.
    /// </summary>
    public class GrabRotationLockTransformer : CustomTransformer
    {
        public AxisFlags RestrictedAxis;
        public bool UseLocalSpace;
        
        private Quaternion m_initialRotation;
        
        public override void OnGrab()
        {
            m_initialRotation = transform.rotation;
        }

        public override void ProcessTransform(ref TransformPose transformPose)
        {
            Quaternion deltaRot = UseLocalSpace ? Quaternion.Inverse(m_initialRotation) * transformPose.Rotation : transformPose.Rotation * Quaternion.Inverse(m_initialRotation);
            Vector3 euler = deltaRot.eulerAngles;
            
            // Example: a delta of Euler (10,30,0) with Y restricted becomes (10,0,0), keeping only
            // the tilt about X.
            float x = RestrictedAxis.HasFlag(AxisFlags.X) ? 0 : euler.x;
            float y = RestrictedAxis.HasFlag(AxisFlags.Y) ? 0 : euler.y;
            float z = RestrictedAxis.HasFlag(AxisFlags.Z) ? 0 : euler.z;
            
            Quaternion flaggedRot = Quaternion.Euler(new Vector3(x, y, z));
            transformPose.Rotation = UseLocalSpace ? m_initialRotation * flaggedRot : flaggedRot * m_initialRotation;
        }
    }
}
