// Stand-in for UnityEngine.Camera (Unity engine): no rendering; the projection is computed for real.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public enum StereoscopicEye { Left, Right }

        internal static readonly List<Camera> s_All = new List<Camera>();

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float aspect { get; set; } = 16f / 9f;
        public bool stereoEnabled { get; set; }
        public string tag { get; set; } = "Untagged";

        public static Camera main
        {
            get
            {
                foreach (var c in s_All) if (c != null && c.tag == "MainCamera") return c;
                return null;
            }
        }

        public Matrix4x4 projectionMatrix => Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);

        // World to camera space: Unity's camera space looks down -Z.
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public Matrix4x4 GetStereoProjectionMatrix(StereoscopicEye eye) => projectionMatrix;
        public Matrix4x4 GetStereoViewMatrix(StereoscopicEye eye) => worldToCameraMatrix;

        public Ray ViewportPointToRay(Vector3 pos)
        {
            var inverse = (projectionMatrix * worldToCameraMatrix).inverse;
            var near = inverse * new Vector4(2f * pos.x - 1f, 2f * pos.y - 1f, -1f, 1f);
            var far = inverse * new Vector4(2f * pos.x - 1f, 2f * pos.y - 1f, 1f, 1f);
            var nearPoint = new Vector3(near.x / near.w, near.y / near.w, near.z / near.w);
            var farPoint = new Vector3(far.x / far.w, far.y / far.w, far.z / far.w);
            return new Ray(nearPoint, farPoint - nearPoint);
        }
    }
}
