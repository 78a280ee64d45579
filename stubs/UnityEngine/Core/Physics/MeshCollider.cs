// Stand-in for UnityEngine.MeshCollider (Unity engine): holds its mesh; ray hits use the mesh's bounds.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        internal override bool RaycastLocal(Ray r, out float distance, out Vector3 normal)
        {
            normal = -r.direction; distance = 0f;
            return sharedMesh != null && sharedMesh.bounds.IntersectRay(r, out distance);
        }
    }
}
