// Stand-in for UnityEngine.MeshFilter (Unity engine): holds the mesh of its object.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;
        private bool m_Instanced;

        public Mesh sharedMesh { get => m_Mesh; set { m_Mesh = value; m_Instanced = false; } }

        // Unity copies the shared mesh on first access of mesh, so changes stay with this filter.
        public Mesh mesh
        {
            get
            {
                if (!m_Instanced)
                {
                    m_Instanced = true;
                    if (m_Mesh != null) { var n = m_Mesh.name; m_Mesh = Instantiate(m_Mesh); m_Mesh.name = n + " Instance"; }
                    else m_Mesh = new Mesh();
                }
                return m_Mesh;
            }
            set { m_Mesh = value; m_Instanced = true; }
        }
    }
}
