using System;
using System.Collections.Generic;
using System.Threading;
using DG.Tweening;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Draws the edges of this object's mesh as lines, on a child object. With ShowQuads the
    /// diagonal shared by two triangles of a quad is left out.
    /// </summary>
    public class WireframeRenderer : MonoBehaviour
    {
        public bool ShowQuads;

        [SerializeField] private Material m_material;
        [SerializeField] private Color m_color = Color.black;

        private GameObject m_wireframe;
        private Mesh m_lineMesh;
        private Material m_lineMaterial;
        private Tween m_fade;

        public void Generate()
        {
            var source = GetComponent<MeshFilter>()?.sharedMesh;
            if (source == null) return;

            m_lineMesh = new Mesh { name = source.name + "_Wireframe" };
            m_lineMesh.vertices = source.vertices;
            m_lineMesh.SetIndices(GetEdges(source.triangles).ToArray(), MeshTopology.Lines, 0);

            m_wireframe = new GameObject("Wireframe");
            m_wireframe.transform.SetParent(transform, false);
            m_wireframe.AddComponent<MeshFilter>().sharedMesh = m_lineMesh;
            m_lineMaterial = m_material != null ? new Material(m_material) : new Material(Shader.Find("Unlit/Color"));
            m_lineMaterial.color = m_color;
            m_wireframe.AddComponent<MeshRenderer>().sharedMaterial = m_lineMaterial;
        }

        public void ClearAndGenerate()
        {
            DestroyAssets(true, false);
            Generate();
        }

        /// <summary>Removes the lines and their mesh and material; with destroyComponent, this component too.</summary>
        public void DestroyAssets(bool destroyGameObject, bool destroyComponent)
        {
            m_fade?.Kill();
            if (destroyGameObject && m_wireframe != null) Destroy(m_wireframe);
            if (m_lineMesh != null) Destroy(m_lineMesh);
            if (m_lineMaterial != null) Destroy(m_lineMaterial);
            m_wireframe = null;
            if (destroyComponent) Destroy(this);
        }

        public void FadeColorAlpha(float alpha, float time, Action onComplete, CancellationToken token)
        {
            if (m_lineMaterial == null)
            {
                onComplete?.Invoke();
                return;
            }

            m_fade?.Kill();
            m_fade = DOTween.To(() => m_lineMaterial.color.a, SetAlpha, alpha, time).OnComplete(() => onComplete?.Invoke());
            token.Register(() => m_fade?.Kill());
        }

        private void SetAlpha(float alpha)
        {
            var color = m_lineMaterial.color;
            color.a = alpha;
            m_lineMaterial.color = color;
        }

        private void OnDestroy() => m_fade?.Kill();

        private List<int> GetEdges(int[] triangles)
        {
            var edges = new HashSet<(int, int)>();
            var skipped = new HashSet<(int, int)>();
            for (int t = 0; t + 2 < triangles.Length; t += 3)
            {
                for (int e = 0; e < 3; e++)
                {
                    edges.Add(Edge(triangles[t + e], triangles[t + (e + 1) % 3]));
                }
                // Two consecutive triangles sharing an edge form a quad; that edge is its diagonal.
                if (ShowQuads && t % 6 == 3)
                {
                    for (int e = 0; e < 3; e++)
                    {
                        var edge = Edge(triangles[t + e], triangles[t + (e + 1) % 3]);
                        for (int p = 0; p < 3; p++)
                        {
                            if (Edge(triangles[t - 3 + p], triangles[t - 3 + (p + 1) % 3]) == edge) skipped.Add(edge);
                        }
                    }
                }
            }

            var indices = new List<int>();
            foreach (var (a, b) in edges)
            {
                if (skipped.Contains((a, b))) continue;
                indices.Add(a);
                indices.Add(b);
            }
            return indices;
        }

        private static (int, int) Edge(int a, int b) => a < b ? (a, b) : (b, a);
    }
}
