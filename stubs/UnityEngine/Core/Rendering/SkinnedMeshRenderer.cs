// Stand-in for UnityEngine.SkinnedMeshRenderer (Unity engine): holds its mesh, bones and blend shape weights.
using System.Collections.Generic;

namespace UnityEngine
{
    public class SkinnedMeshRenderer : Renderer
    {
        private readonly Dictionary<int, float> m_Weights = new Dictionary<int, float>();
        public Mesh sharedMesh { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
        public void SetBlendShapeWeight(int index, float value) => m_Weights[index] = value;
        public void BakeMesh(Mesh mesh) { }
    }
}
