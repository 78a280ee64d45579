using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// Mutable value type holding position, rotation and scale. It is passed by ref into
    /// CustomTransformer.Process so edits reach the caller's copy.
    /// </summary>
    public struct TransformPose
    {
        public TransformPose(Vector3 position, Quaternion rotation, Vector3 scale)
        {
            Position = position;
            Rotation = rotation;
            Scale = scale;
        }

        public Vector3 Position { get; set; }
        public Quaternion Rotation { get; set; }
        public Vector3 Scale { get; set; }
    }
}
