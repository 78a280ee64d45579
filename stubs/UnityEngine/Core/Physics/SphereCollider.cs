// Stand-in for UnityEngine.SphereCollider (Unity engine): a sphere whose ray hits are computed.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public override Bounds bounds { get { var s = transform.lossyScale; var r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); return new Bounds(transform.TransformPoint(center), Vector3.one * 2f * r); } }

        internal override bool RaycastLocal(Ray r, out float distance, out Vector3 normal)
        {
            var oc = r.origin - center;
            var b = Vector3.Dot(oc, r.direction);
            var c = oc.sqrMagnitude - radius * radius;
            var disc = b * b - c;
            distance = 0f; normal = Vector3.zero;
            if (disc < 0f) return false;
            var sq = Mathf.Sqrt(disc);
            distance = -b - sq;
            if (distance < 0f) distance = -b + sq;
            if (distance < 0f) return false;
            normal = (r.GetPoint(distance) - center).normalized;
            return true;
        }
    }
}
