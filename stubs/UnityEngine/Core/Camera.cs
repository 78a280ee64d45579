// Stand-in for UnityEngine.Camera (Unity engine): no rendering; the projection, screen and viewport conversions are
// computed for real. Camera.main is the first enabled camera tagged "MainCamera".
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }
    [System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

    public class Camera : Behaviour
    {
        public enum StereoscopicEye { Left, Right }
        public enum MonoOrStereoscopicEye { Left, Right, Mono }

        private float? m_Aspect;
        private Matrix4x4? m_Projection;

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float aspect { get => m_Aspect ?? (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); set => m_Aspect = value; }
        public void ResetAspect() => m_Aspect = null;
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public Rect pixelRect => new Rect(rect.x * ScreenWidth, rect.y * ScreenHeight, rect.width * ScreenWidth, rect.height * ScreenHeight);
        public int pixelWidth => (int)(rect.width * ScreenWidth);
        public int pixelHeight => (int)(rect.height * ScreenHeight);
        private int ScreenWidth => targetTexture != null ? targetTexture.width : Screen.width;
        private int ScreenHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public bool stereoEnabled { get; set; }
        public int cullingMask { get; set; } = -1;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public DepthTextureMode depthTextureMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public int targetDisplay { get; set; }

        public static Camera main =>
            GameObject.s_All.Where(g => g.CompareTag("MainCamera") && g.activeInHierarchy && !g.IsAsset)
                .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        public static Camera current => null;
        public static Camera[] allCameras => Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToArray();

        public Matrix4x4 projectionMatrix
        {
            get => m_Projection ?? (orthographic
                ? Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane)
                : Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane));
            set => m_Projection = value;
        }

        // World to camera space: Unity's camera space looks down -Z.
        public Matrix4x4 worldToCameraMatrix =>
            Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;

        public Matrix4x4 GetStereoProjectionMatrix(StereoscopicEye eye) => projectionMatrix;
        public Matrix4x4 GetStereoViewMatrix(StereoscopicEye eye) => worldToCameraMatrix;

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var clip = projectionMatrix * (worldToCameraMatrix * new Vector4(position.x, position.y, position.z, 1f));
            var w = clip.w == 0f ? 1e-6f : clip.w;
            var depth = -(worldToCameraMatrix.MultiplyPoint3x4(position)).z;
            return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, depth);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));
        public Vector3 ViewportToScreenPoint(Vector3 p) { var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
        public Vector3 ScreenToViewportPoint(Vector3 p) { var r = pixelRect; return new Vector3((p.x - r.x) / r.width, (p.y - r.y) / r.height, p.z); }

        public Vector3 ViewportToWorldPoint(Vector3 p)
        {
            // The point at distance p.z in front of the camera, along the ray through the viewport point.
            var ray = ViewportPointToRay(p);
            var forward = transform.forward;
            var along = Vector3.Dot(ray.direction, forward);
            var origin = orthographic ? ray.origin - forward * nearClipPlane : transform.position;
            return origin + (orthographic ? forward * p.z : ray.direction * (p.z / (along == 0f ? 1e-6f : along)));
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));
        public Ray ScreenPointToRay(Vector3 pos) => ViewportPointToRay(ScreenToViewportPoint(pos));
        public Ray ScreenPointToRay(Vector3 pos, MonoOrStereoscopicEye eye) => ScreenPointToRay(pos);

        public Ray ViewportPointToRay(Vector3 pos)
        {
            var inverse = (projectionMatrix * worldToCameraMatrix).inverse;
            var near = inverse * new Vector4(2f * pos.x - 1f, 2f * pos.y - 1f, -1f, 1f);
            var far = inverse * new Vector4(2f * pos.x - 1f, 2f * pos.y - 1f, 1f, 1f);
            var nearPoint = new Vector3(near.x / near.w, near.y / near.w, near.z / near.w);
            var farPoint = new Vector3(far.x / far.w, far.y / far.w, far.z / far.w);
            return new Ray(nearPoint, farPoint - nearPoint);
        }

        public void Render() { }
        public void CopyFrom(Camera other)
        {
            fieldOfView = other.fieldOfView; nearClipPlane = other.nearClipPlane; farClipPlane = other.farClipPlane; orthographic = other.orthographic;
            orthographicSize = other.orthographicSize; cullingMask = other.cullingMask; clearFlags = other.clearFlags; backgroundColor = other.backgroundColor;
            transform.SetPositionAndRotation(other.transform.position, other.transform.rotation);
        }
    }
}
