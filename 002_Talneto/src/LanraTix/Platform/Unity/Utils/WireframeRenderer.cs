/*
 * Builds a line mesh from the triangles of the object's MeshFilter and shows it on a new child
 * object with its own unlit material. Generate runs once, until DestroyAssets clears the generated
 * objects. ClearAndGenerate does both in that order, and FadeColorAlpha tweens the material's
 * alpha.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using DG.Tweening;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    /// <summary>
    /// Draws the edges of the object's mesh as lines on a child object. With ShowQuads the longest
    /// edge of each triangle (the diagonal of a quad) is left out.
    /// </summary>
    public class WireframeRenderer : MonoBehaviour
    {
        public bool ShowQuads;
        public Color Color = Color.white;

        private GameObject m_wireframe;
        private Mesh m_mesh;
        private Material m_material;

        public void Generate()
        {
            var source = GetComponent<MeshFilter>()?.sharedMesh;
            // Does nothing when there is no mesh or when lines already exist; use ClearAndGenerate
            // to rebuild.
            if (source == null || m_wireframe != null) return;

            var vertices = source.vertices;
            var triangles = source.triangles;
            var edges = new HashSet<(int, int)>();
            var lines = new List<int>();
            for (var t = 0; t + 2 < triangles.Length; t += 3)
            {
                int skip = -1;
                if (ShowQuads)
                {
                    float longest = -1f;
                    for (var e = 0; e < 3; e++)
                    {
                        var length = (vertices[triangles[t + e]] - vertices[triangles[t + (e + 1) % 3]]).sqrMagnitude;
                        // Squared lengths sort edges the same way as lengths do. For a right
                        // triangle with legs 1 and 1, they measure 1, 1 and 2, so the hypotenuse
                        // is skipped. On a tie, the first longest edge is the one skipped.
                        if (length > longest) { longest = length; skip = e; }
                    }
                }

                for (var e = 0; e < 3; e++)
                {
                    int a = triangles[t + e], b = triangles[t + (e + 1) % 3];
                    // The pair is stored with the lower index first, so an edge shared by two
                    // triangles is drawn only once, whichever way each triangle lists it.
                    if (e == skip || !edges.Add((Math.Min(a, b), Math.Max(a, b)))) continue;
                    lines.Add(a);
                    lines.Add(b);
                }
            }

            // Reusing the source index format keeps the line indexes valid for meshes with 32-bit
            // indexes.
            m_mesh = new Mesh { indexFormat = source.indexFormat, vertices = vertices };
            m_mesh.SetIndices(lines.ToArray(), MeshTopology.Lines, 0);
            m_material = new Material(Shader.Find("Unlit/Color")) { color = Color };
            m_wireframe = new GameObject("Wireframe");
            // Passing false puts the child at the identity local pose, so the lines sit exactly
            // over the mesh.
            m_wireframe.transform.SetParent(transform, false);
            m_wireframe.AddComponent<MeshFilter>().sharedMesh = m_mesh;
            m_wireframe.AddComponent<MeshRenderer>().sharedMaterial = m_material;
        }

        public void ClearAndGenerate()
        {
            DestroyAssets(true, false);
            Generate();
        }

        /// <summary>
        /// Removes the generated lines and, when asked, this component too.
        /// </summary>
        public void DestroyAssets(bool destroyWireframe, bool destroyComponent)
        {
            if (destroyWireframe)
            {
                if (m_wireframe != null) Destroy(m_wireframe);
                if (m_mesh != null) Destroy(m_mesh);
                if (m_material != null) Destroy(m_material);
                // The fields are cleared because Destroy is deferred to the end of the frame.
                // Without this, a Generate right after would still see the old wireframe and
                // return.
                m_wireframe = null;
                m_mesh = null;
                m_material = null;
            }

            if (destroyComponent) Destroy(this);
        }

        public void FadeColorAlpha(float alpha, float time, Action onComplete, CancellationToken token = default)
        {
            // Color.a is set first so a later Generate uses the new alpha, even when there is no
            // material to fade now.
            Color.a = alpha;
            if (m_material == null)
            {
                onComplete?.Invoke();
                return;
            }

            var tween = m_material.DOFade(alpha, time).OnComplete(() => onComplete?.Invoke());
            // Cancelling kills the tween, and a killed tween does not call onComplete.
            token.Register(() => tween.Kill());
        }
    }
}
