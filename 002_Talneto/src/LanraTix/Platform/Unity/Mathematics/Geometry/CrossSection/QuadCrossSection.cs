/*
 * Component that shows a flat slice of a volume as a textured quad. Initialize builds the quad
 * mesh, renderer and collider sized to the volume along the quad's rotated axes, then asks the
 * update service for a texture. After that, Update asks again whenever the transform has changed.
 * UpdateTexture turns the quad's local pose into rasterization parameters, awaits the volume's
 * rasterization and copies the pixels into a reused texture on the renderer's material.
 */
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Services;
using Unity.Mathematics;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection
{
    /// <summary>
    /// A quad through the volume, a child of the volume object, spanning the volume across its
    /// local x and y axes. Its texture is resampled whenever it moves, sampling every
    /// lowResolution-th voxel along each volume axis.
    /// </summary>
    public class QuadCrossSection : MonoBehaviour
    {
        public CrossSectionVolumeBase volume;
        public Material material;
        /// <summary>
        /// Sampling step per volume axis: 1 samples every voxel, and 2 samples every second one.
        /// </summary>
        public float3 lowResolution = new float3(1, 1, 1);

        private ICrossSectionUpdateService m_updateService;
        private MeshRenderer m_renderer;
        private Texture2D m_texture;
        private float2 m_size;

        /// <summary>
        /// Zenject calls this on injection; without it m_updateService stays null and the update
        /// requests below do nothing.
        /// </summary>
        [Inject]
        private void Construct(ICrossSectionUpdateService updateService)
        {
            m_updateService = updateService;
        }

        /// <summary>
        /// Needs volume and material set beforehand. Until it has run, m_renderer is null, so
        /// Update and UpdateTexture do nothing.
        /// </summary>
        public void Initialize()
        {
            var rotation = (quaternion)transform.localRotation;
            var size = volume.volume.size;
            // Each quad axis is rotated into volume space and its absolute components are dotted
            // with the volume size. For example, a 90° turn about y maps local x to (0,0,-1); with
            // size (100,50,200) that gives m_size (200,50).
            m_size = new float2(math.dot(math.abs(math.mul(rotation, new float3(1, 0, 0))), size),
                math.dot(math.abs(math.mul(rotation, new float3(0, 1, 0))), size));

            // The quad is centred on the object's origin in its z=0 plane, with UV (0,0) at the
            // bottom-left corner and (1,1) at the top-right.
            var mesh = new Mesh
            {
                vertices = new[]
                {
                    new Vector3(-m_size.x / 2, -m_size.y / 2, 0), new Vector3(m_size.x / 2, -m_size.y / 2, 0),
                    new Vector3(m_size.x / 2, m_size.y / 2, 0), new Vector3(-m_size.x / 2, m_size.y / 2, 0)
                },
                uv = new[] { new Vector2(0, 0), new Vector2(1, 0), new Vector2(1, 1), new Vector2(0, 1) },
                triangles = new[] { 0, 2, 1, 0, 3, 2 }
            };
            mesh.RecalculateNormals();
            mesh.RecalculateBounds();

            gameObject.AddComponent<MeshFilter>().sharedMesh = mesh;
            m_renderer = gameObject.AddComponent<MeshRenderer>();
            m_renderer.material = material;
            gameObject.AddComponent<MeshCollider>().sharedMesh = mesh;
            // The flag is cleared so the next Update does not send a second request for the pose
            // already requested here.
            transform.hasChanged = false;
            m_updateService?.RequestUpdate(this);
        }

        private void Update()
        {
            // hasChanged is set by Unity whenever the transform changes. Clearing it here means
            // any number of moves within one frame produce a single request.
            if (m_renderer == null || !transform.hasChanged) return;
            transform.hasChanged = false;
            m_updateService?.RequestUpdate(this);
        }

        public async Task UpdateTexture()
        {
            if (m_renderer == null || volume == null) return;
            var rotation = (quaternion)transform.localRotation;
            float3 axisX = math.mul(rotation, new float3(1, 0, 0)), axisY = math.mul(rotation, new float3(0, 1, 0));
            float3 samples = volume.volume.samples;
            // For example, with samples (256,128,64), lowResolution (2,2,2) and no rotation, width
            // is 256/2 = 128 and height is 128/2 = 64. The floor of 2 keeps width-1 and height-1
            // from being zero.
            int width = System.Math.Max(2, (int)(math.dot(math.abs(axisX), samples) / math.dot(math.abs(axisX), lowResolution)));
            int height = System.Math.Max(2, (int)(math.dot(math.abs(axisY), samples) / math.dot(math.abs(axisY), lowResolution)));
            var parameters = new RasterizationParams
            {
                origin = (float3)transform.localPosition - axisX * m_size.x / 2 - axisY * m_size.y / 2,
                dx = axisX * m_size.x / (width - 1),
                dy = axisY * m_size.y / (height - 1),
                width = width,
                height = height
            };

            // The rasterized data is disposed of when the method ends, after its pixels have been
            // copied into the texture.
            using var data = await volume.Rasterize(parameters);
            // Unity's null check catches an object destroyed while the rasterization was being
            // awaited.
            if (this == null) return;
            // The texture is reused while its size stays the same, and replaced only when width or
            // height change.
            if (m_texture == null || m_texture.width != width || m_texture.height != height)
            {
                m_texture = new Texture2D(width, height, TextureFormat.RGBA32, false) { wrapMode = TextureWrapMode.Clamp };
            }

            m_texture.SetPixels32(data.Data.ToArray());
            m_texture.Apply();
            m_renderer.material.mainTexture = m_texture;
        }
    }
}
