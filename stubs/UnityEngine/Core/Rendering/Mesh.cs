// Stand-in for UnityEngine.Mesh (Unity engine): holds the geometry set on it; bounds and normals are computed for real.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0, Quads = 2, Lines = 3, LineStrip = 4, Points = 5 }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = Array.Empty<Vector3>(), m_Normals = Array.Empty<Vector3>();
        private Vector4[] m_Tangents = Array.Empty<Vector4>();
        private Color[] m_Colors = Array.Empty<Color>();
        private readonly List<Vector4>[] m_UVs = Enumerable.Range(0, 8).Select(_ => new List<Vector4>()).ToList().ToArray();
        private List<(int[] indices, MeshTopology topology)> m_SubMeshes = new List<(int[], MeshTopology)> { (Array.Empty<int>(), MeshTopology.Triangles) };
        private readonly List<string> m_BlendShapes = new List<string>();

        public Mesh() { name = ""; }

        public IndexFormat indexFormat { get; set; }
        public Bounds bounds { get; set; }
        /// <summary>
        /// Meshes are always readable here, whereas Unity reports false for meshes imported without
        /// read/write access.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;
        public int subMeshCount
        {
            get => m_SubMeshes.Count;
            set { while (m_SubMeshes.Count < value) m_SubMeshes.Add((Array.Empty<int>(), MeshTopology.Triangles)); if (value < m_SubMeshes.Count) m_SubMeshes.RemoveRange(value, m_SubMeshes.Count - value); }
        }

        public Vector3[] vertices { get => (Vector3[])m_Vertices.Clone(); set { m_Vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); RecalculateBounds(); } }
        public Vector3[] normals { get => (Vector3[])m_Normals.Clone(); set => m_Normals = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone(); }
        public Vector4[] tangents { get => (Vector4[])m_Tangents.Clone(); set => m_Tangents = (Vector4[])(value ?? Array.Empty<Vector4>()).Clone(); }
        public Color[] colors { get => (Color[])m_Colors.Clone(); set => m_Colors = (Color[])(value ?? Array.Empty<Color>()).Clone(); }
        public Color32[] colors32 { get => m_Colors.Select(c => (Color32)c).ToArray(); set => m_Colors = (value ?? Array.Empty<Color32>()).Select(c => (Color)c).ToArray(); }
        public Vector2[] uv { get => GetUV2(0); set => SetUVs(0, value); }
        public Vector2[] uv2 { get => GetUV2(1); set => SetUVs(1, value); }
        public int[] triangles
        {
            get => m_SubMeshes.SelectMany(s => s.indices).ToArray();
            set { m_SubMeshes = new List<(int[], MeshTopology)> { ((int[])(value ?? Array.Empty<int>()).Clone(), MeshTopology.Triangles) }; }
        }

        private Vector2[] GetUV2(int channel) => m_UVs[channel].Select(v => new Vector2(v.x, v.y)).ToArray();

        public void GetVertices(List<Vector3> vertices) { vertices.Clear(); vertices.AddRange(m_Vertices); }
        public void SetUVs(int channel, Vector2[] uvs) { m_UVs[channel].Clear(); if (uvs != null) m_UVs[channel].AddRange(uvs.Select(u => new Vector4(u.x, u.y, 0f, 0f))); }
        public void SetUVs(int channel, List<Vector2> uvs) => SetUVs(channel, uvs?.ToArray());
        public void SetUVs(int channel, List<Vector3> uvs) { m_UVs[channel].Clear(); if (uvs != null) m_UVs[channel].AddRange(uvs.Select(u => (Vector4)u)); }
        public void SetUVs(int channel, Vector3[] uvs) { m_UVs[channel].Clear(); if (uvs != null) m_UVs[channel].AddRange(uvs.Select(u => (Vector4)u)); }
        public void SetUVs(int channel, Vector4[] uvs) { m_UVs[channel].Clear(); if (uvs != null) m_UVs[channel].AddRange(uvs); }
        public void SetUVs(int channel, List<Vector4> uvs) { m_UVs[channel].Clear(); if (uvs != null) m_UVs[channel].AddRange(uvs); }
        public void GetUVs(int channel, List<Vector2> uvs) { uvs.Clear(); uvs.AddRange(GetUV2(channel)); }
        public void GetUVs(int channel, List<Vector3> uvs) { uvs.Clear(); uvs.AddRange(m_UVs[channel].Select(v => (Vector3)v)); }
        public void GetUVs(int channel, List<Vector4> uvs) { uvs.Clear(); uvs.AddRange(m_UVs[channel]); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);
        /// <summary>
        /// calculateBounds is ignored and bounds are not updated. Indices are also not checked
        /// against vertexCount, whereas Unity recalculates bounds when calculateBounds is true and
        /// reports out-of-range indices as an error.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh >= subMeshCount) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = ((int[])indices.Clone(), topology);
        }
        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true) => SetIndices(indices.ToArray(), topology, submesh, calculateBounds);
        public int[] GetTriangles(int submesh) => (int[])m_SubMeshes[submesh].indices.Clone();
        public void GetTriangles(List<int> triangles, int submesh) { triangles.Clear(); triangles.AddRange(m_SubMeshes[submesh].indices); }

        public void Clear() => Clear(true);
        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = Array.Empty<Vector3>(); m_Normals = Array.Empty<Vector3>(); m_Tangents = Array.Empty<Vector4>(); m_Colors = Array.Empty<Color>();
            foreach (var u in m_UVs) u.Clear();
            m_SubMeshes = new List<(int[], MeshTopology)> { (Array.Empty<int>(), MeshTopology.Triangles) };
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = default; return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (var v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }

        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (var (idx, topology) in m_SubMeshes)
            {
                if (topology != MeshTopology.Triangles) continue;
                for (int i = 0; i + 2 < idx.Length; i += 3)
                {
                    var f = Vector3.Cross(m_Vertices[idx[i + 1]] - m_Vertices[idx[i]], m_Vertices[idx[i + 2]] - m_Vertices[idx[i]]);
                    n[idx[i]] += f; n[idx[i + 1]] += f; n[idx[i + 2]] += f;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        /// <summary>
        /// Tangents are set to zero vectors, one per vertex, whereas Unity computes them from the
        /// mesh's normals and UVs.
        /// </summary>
        public void RecalculateTangents() { m_Tangents = new Vector4[m_Vertices.Length]; }

        /// <summary>
        /// No code here fills m_BlendShapes, so this returns -1 for every name, whereas Unity
        /// returns the index of a blend shape the mesh defines.
        /// </summary>
        public int GetBlendShapeIndex(string blendShapeName) => m_BlendShapes.IndexOf(blendShapeName);
    }
}
