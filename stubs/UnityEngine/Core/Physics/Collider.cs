// Stand-in for UnityEngine.Collider (Unity engine): no physics engine; bounds and Raycast against the collider's own
// shape are computed for real where the shape is a box or a mesh.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        public Vector3 ClosestPoint(Vector3 position) => bounds.ClosestPoint(position);

        internal virtual bool RaycastLocal(Ray localRay, out float distance, out Vector3 localNormal) { distance = 0f; localNormal = Vector3.zero; return false; }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!enabled || !gameObject.activeInHierarchy) return false;
            var m = transform.worldToLocalMatrix;
            var lo = m.MultiplyPoint3x4(ray.origin);
            var ld = m.MultiplyVector(ray.direction);
            if (!RaycastLocal(new Ray(lo, ld), out var d, out var n)) return false;
            var local = lo + ld.normalized * d;
            var world = transform.TransformPoint(local);
            var dist = Vector3.Distance(ray.origin, world);
            if (dist > maxDistance) return false;
            hitInfo = new RaycastHit { point = world, normal = transform.TransformDirection(n).normalized, distance = dist, m_Collider = this };
            return true;
        }
    }
}
