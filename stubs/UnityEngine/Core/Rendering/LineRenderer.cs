// Stand-in for UnityEngine.LineRenderer (Unity engine): draws nothing; holds its points, widths and colours.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum LineAlignment { View, TransformZ }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] m_Positions = new Vector3[2];

        public int positionCount { get => m_Positions.Length; set => Array.Resize(ref m_Positions, Math.Max(0, value)); }
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public LineAlignment alignment { get; set; }

        public void SetPosition(int index, Vector3 position) => m_Positions[index] = position;
        public Vector3 GetPosition(int index) => m_Positions[index];
        public void SetPositions(Vector3[] positions) { if (positions.Length > m_Positions.Length) positionCount = positions.Length; Array.Copy(positions, m_Positions, positions.Length); }
        public int GetPositions(Vector3[] positions) { var n = Math.Min(positions.Length, m_Positions.Length); Array.Copy(m_Positions, positions, n); return n; }
        /// <summary>
        /// Simplify leaves the points unchanged, while Unity removes points that lie within the
        /// tolerance of the simplified line.
        /// </summary>
        public void Simplify(float tolerance) { }
        public void BakeMesh(Mesh mesh, bool useTransform = false) => BakeMesh(mesh, Camera.main, useTransform);
        public void BakeMesh(Mesh mesh, Camera camera, bool useTransform = false)
        {
            // Unity bakes the camera-facing ribbon; the stand-in keeps the points as a line strip.
            mesh.Clear();
            mesh.vertices = useTransform && useWorldSpace ? System.Array.ConvertAll(m_Positions, p => transform.InverseTransformPoint(p)) : m_Positions;
            var idx = new int[m_Positions.Length];
            for (int i = 0; i < idx.Length; i++) idx[i] = i;
            mesh.SetIndices(idx, MeshTopology.LineStrip, 0);
        }
    }
}
