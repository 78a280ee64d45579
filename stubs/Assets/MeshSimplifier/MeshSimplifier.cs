// Stand-in for UnityMeshSimplifier.MeshSimplifier (UnityMeshSimplifier): no simplification is done; the result is a copy of
// the original mesh.
using UnityEngine;

namespace UnityMeshSimplifier
{
    public sealed class MeshSimplifier
    {
        private Mesh m_mesh;

        public SimplificationOptions SimplificationOptions { get; set; } = SimplificationOptions.Default;

        public void Initialize(Mesh mesh) => m_mesh = mesh;
        public void SimplifyMesh(float quality) { }
        public Mesh ToMesh() => Object.Instantiate(m_mesh);
    }
}
