// Stand-in for UnityEngine.MeshCollider (Unity engine): holds its mesh; a ray hits the nearest of the mesh's triangles
// (its front faces, and its back faces while Physics.queriesHitBackfaces is set).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override bool RaycastLocal(Ray r, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero; distance = float.PositiveInfinity;
            if (sharedMesh == null) return false;
            var (vertices, triangles) = (sharedMesh.vertices, sharedMesh.triangles);
            // A mirroring scale turns the mesh's faces around in the world.
            var s = transform.lossyScale;
            var mirrored = s.x * s.y * s.z < 0;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                var (a, b, c) = (vertices[triangles[i]], vertices[triangles[i + 1]], vertices[triangles[i + 2]]);
                var face = Vector3.Cross(b - a, c - a);
                if (!Physics.queriesHitBackfaces && (Vector3.Dot(face, r.direction) < 0) == mirrored) continue;
                if (HitsTriangle(r, a, b, c, out var d) && d < distance) { distance = d; normal = face.normalized; }
            }
            if (Vector3.Dot(normal, r.direction) > 0) normal = -normal;
            return distance < float.PositiveInfinity;
        }

        // Möller-Trumbore: the ray's distance to where it crosses the triangle abc.
        private static bool HitsTriangle(Ray r, Vector3 a, Vector3 b, Vector3 c, out float distance)
        {
            distance = 0f;
            var (ab, ac) = (b - a, c - a);
            var p = Vector3.Cross(r.direction, ac);
            var det = Vector3.Dot(ab, p);
            if (System.Math.Abs(det) < 1e-12f) return false;
            var t = r.origin - a;
            var u = Vector3.Dot(t, p) / det;
            if (u < 0f || u > 1f) return false;
            var q = Vector3.Cross(t, ab);
            var v = Vector3.Dot(r.direction, q) / det;
            if (v < 0f || u + v > 1f) return false;
            distance = Vector3.Dot(ac, q) / det;
            return distance >= 0f;
        }
    }
}
