/*
 * Reads a grid property value under the probe ray from a texture bound to this object's mesh
 * renderer. The ray runs from the probe service's start point toward its probe position, and a
 * physics raycast finds the hit triangle on the mesh from m_meshFilter. The triangle's three
 * vertices are looked up in two UV channels to find a shared polygon id and its texel index, and
 * the red channel of that texel becomes the value. The async and instant paths take the same
 * synchronous route. NaN means no value was resolved, and the bool is true in every case.
 */
using Talneto.LanraTix.Platform.Core.Objects;
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Extensions;
using ModestTree;
using System.Linq;
using System.Threading.Tasks;
using UnitsNet.Units;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Probe
{
    public class ProbeGridPropertyProvider : ProbePropertyProviderBase
    {
        private MeshRenderer m_meshRenderer;

        public override bool RequiresLongCalculation => false;

        protected override void Awake()
        {
            base.Awake();
            m_meshRenderer = GetComponent<MeshRenderer>();
        }

        /// <summary>
        /// Requests an early return when the property block holds no Texture2D under _PropertyTex,
        /// since CheckTriangle would have nothing to sample.
        /// </summary>
        protected override bool CheckEarlyReturnNeeded()
        {
            var block = new MaterialPropertyBlock();
            m_meshRenderer.GetPropertyBlock(block);

            if (block.GetTexture("_PropertyTex") as Texture2D == null) return true;

            return false;
        }

        /// <summary>
        /// Contains no await, so it runs synchronously and returns a completed task.
        /// </summary>
        protected override async Task<(float, bool)> GetValueAsync(IProperty property)
        {
            return GetPropertyValueRaycast();
        }

        protected override (float, bool) GetValue_Instant(IProperty property)
        {
            return GetPropertyValueRaycast();
        }

        private (float value, bool enableButton) GetPropertyValueRaycast()
        {
            var line = m_probeService.PointerProbePosition - m_probeService.PointerStartPoint;
            if (Physics.Raycast(m_probeService.PointerStartPoint, line.normalized, out var hitInfo))
            {
                // Rejects hits on other colliders or meshes, hits with triangleIndex -1, and
                // triangles whose last vertex entry would lie past the index array. For example,
                // triangleIndex 10 needs entries up to 32.
                if (!(hitInfo.collider is MeshCollider meshCollider) || meshCollider.sharedMesh != m_meshFilter.sharedMesh
                    || hitInfo.triangleIndex == -1 || (m_meshFilter.sharedMesh.triangles.Count() - 1) < (hitInfo.triangleIndex * 3 + 2))
                {
                    return (float.NaN, true);
                }

                var triangle = new[]
                {
                    m_meshFilter.sharedMesh.triangles[hitInfo.triangleIndex * 3],
                    m_meshFilter.sharedMesh.triangles[hitInfo.triangleIndex * 3 + 1],
                    m_meshFilter.sharedMesh.triangles[hitInfo.triangleIndex * 3 + 2]
                };

                return CheckTriangle(triangle);
            }

            return (float.NaN, true);
        }

        /// <summary>
        /// Tests the ray against each given triangle after moving its vertices into world space. It
        /// returns the first hit triangle whose value is not NaN.
        /// </summary>
        private (float value, bool enableButton) GetPropertyValue(Vector3[] vertices, System.Collections.Generic.List<int[]> triangles)
        {
            var line = m_probeService.PointerProbePosition - m_probeService.PointerStartPoint;
            var ray = new Ray(m_probeService.PointerStartPoint, line.normalized);
            foreach (var triangle in triangles)
            {
                if (ray.CheckTriangleIntersection(
                        m_meshFilter.transform.TransformPoint(vertices[triangle[0]]),
                        m_meshFilter.transform.TransformPoint(vertices[triangle[1]]),
                        m_meshFilter.transform.TransformPoint(vertices[triangle[2]])))
                {
                    var (value, enableButton) = CheckTriangle(triangle);

                    if (!float.IsNaN(value))
                    {
                        return (value, enableButton);
                    }
                }
            }

            return (float.NaN, true);
        }

        /// <summary>
        /// UV channel 2 is read as four integer polygon ids per vertex. Channel 4 is read as four
        /// texel indices that line up with those ids by component.
        /// </summary>
        private (float value, bool enableButton) CheckTriangle(int[] triangle)
        {
            var uv2s = new System.Collections.Generic.List<Vector4>();
            var cornders = new System.Collections.Generic.List<Vector4>();

            m_meshFilter.sharedMesh.GetUVs(2, uv2s);
            m_meshFilter.sharedMesh.GetUVs(4, cornders);

            var indexes = triangle.Select(x => ConvertVectorToInt4(uv2s[x])).ToArray();

            // Takes the first positive id present on all three vertices; when there is none,
            // FirstOrDefault yields 0.
            var poly_Index = indexes[0].Intersect(indexes[1]).Intersect(indexes[2]).FirstOrDefault(value => value > 0);

            // The component position of the shared id in vertex 0 selects which component of that
            // vertex's channel-4 value is the texel index.
            var x = indexes[0].IndexOf(poly_Index);
            if (x == -1) return (float.NaN, true);

            var i = ConvertVectorToInt4(cornders[triangle[0]])[x];

            MaterialPropertyBlock propBlock = new MaterialPropertyBlock();
            m_meshRenderer.GetPropertyBlock(propBlock);
            var property2dMapTest = propBlock.GetTexture("_PropertyTex") as Texture2D;
            if (property2dMapTest != null)
            {
                // The texel index is laid out row by row. For example, i 530 on a 256-wide texture
                // gives pixel (18, 2).
                var color = property2dMapTest.GetPixel(i % property2dMapTest.width, Mathf.FloorToInt((float)i / property2dMapTest.width));

                // A positive green channel marks the texel as having no value and gives NaN;
                // otherwise the red channel is the value.
                return (color.g > 0 ? float.NaN : color.r, true);
            }
            return (float.NaN, true);
        }

        private int[] ConvertVectorToInt4(Vector4 vector)
        {
            // Casting to int truncates toward zero, so 3.9 becomes 3.
            return new int[] { (int)vector.x, (int)vector.y, (int)vector.z, (int)vector.w };
        }
    }
}
