/*
 * Constrains a grab to slide along one axis of the parent's space. The code converts the proposed
 * world position into parent space and clamps the chosen axis to MinMax. It restores the other two
 * axes from InitialLocalPosition, captured on OnGrab, then converts the result back to world
 * space.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    public class GrabSliderTransformer : CustomTransformer
    {
        public Axis LocalSlidingAxis;
        /// <summary>
        /// MinMax.x is the lower bound and MinMax.y the upper bound, both in parent-local units.
        /// </summary>
        public Vector2 MinMax;
        public Vector3 InitialLocalPosition;
        
        public override void OnGrab()
        {
            InitialLocalPosition = transform.localPosition;
        }

        public override void ProcessTransform(ref TransformPose transformPose)
        {
            Vector3 initialPose = InitialLocalPosition;
            Vector3 currentPose = transform.parent.InverseTransformPoint(transformPose.Position);

            // Max(Min(v, max), min) clamps v. With MinMax (0,1), 1.4 becomes 1 and -0.2 becomes 0.
            // If MinMax.x exceeds MinMax.y, the result is always MinMax.x.
            float x = LocalSlidingAxis == Axis.X ? Math.Max(Math.Min(currentPose.x, MinMax.y), MinMax.x) : initialPose.x;
            float y = LocalSlidingAxis == Axis.Y ? Math.Max(Math.Min(currentPose.y, MinMax.y), MinMax.x) : initialPose.y;
            float z = LocalSlidingAxis == Axis.Z ? Math.Max(Math.Min(currentPose.z, MinMax.y), MinMax.x) : initialPose.z;

            Vector3 v = new Vector3(x, y, z);

            transformPose.Position = transform.parent.TransformPoint(v);
        }
    }
}
