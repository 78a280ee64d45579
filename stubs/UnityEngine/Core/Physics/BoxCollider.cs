// Stand-in for UnityEngine.BoxCollider (Unity engine): a box whose bounds and ray hits are computed.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds
        {
            get
            {
                var m = transform.localToWorldMatrix;
                var b = new Bounds(m.MultiplyPoint3x4(center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    b.Encapsulate(m.MultiplyPoint3x4(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1))));
                return b;
            }
        }

        internal override bool RaycastLocal(Ray r, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            if (!new Bounds(center, size).IntersectRay(r, out distance)) return false;
            var p = r.GetPoint(distance) - center; var e = size * 0.5f;
            var best = -1f;
            for (int i = 0; i < 3; i++)
            {
                var f = e[i] == 0f ? 0f : System.Math.Abs(p[i] / e[i]);
                if (f > best) { best = f; normal = Vector3.zero; normal[i] = System.Math.Sign(p[i]); }
            }
            return true;
        }
    }
}
