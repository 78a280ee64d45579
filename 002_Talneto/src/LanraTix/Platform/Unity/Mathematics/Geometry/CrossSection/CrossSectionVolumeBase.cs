using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection.Jobs;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection
{
    /// <summary>
    /// A chunked voxel volume that samples planes into textures. Positions are in the volume's
    /// local space, 0 to volume.size; chunks are read on demand and cached. Chunk c holds samples
    /// c * edge .. (c + 1) * edge - 1 on each axis, with x varying fastest in chunk and sample
    /// order.
    /// </summary>
    public abstract class CrossSectionVolumeBase : MonoBehaviour
    {
        public VoxelVolume volume;
        public TimeSpan cacheExpiration = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Raw bytes of one chunk as read from the source.
        /// </summary>
        public class RawChunkData
        {
            public int Index;
            public byte[] Data;
        }

        private ChunksCache m_cache;
        private ChunkDataConverter m_converter;

        protected abstract bool IsLocal { get; }

        /// <summary>
        /// The bytes of the given chunks, one after the other in the order asked.
        /// </summary>
        protected abstract Task<byte[]> ReadChunks(int[] indexes, int chunkSizeInBytes);

        private int3 ChunkCount => (volume.samples + volume.chunkEdgeLength - 1) / volume.chunkEdgeLength;

        private void EnsureCache()
        {
            if (m_cache != null) return;
            var count = ChunkCount;
            m_converter = new ChunkDataConverter(volume.dataType, volume.chunkEdgeLength);
            m_cache = new ChunksCache(count.x * count.y * count.z, cacheExpiration, volume.chunkEdgeLength, m_converter.chunkSizeInBytes, IsLocal);
        }

        /// <summary>
        /// Samples the nearest voxel for every pixel; values map linearly from the volume's data
        /// range to grey 0..255, and pixels outside the volume or on undefined values are clear.
        /// </summary>
        public async Task<TextureData> Rasterize(RasterizationParams parameters)
        {
            EnsureCache();
            m_cache.SetCurrentTime(DateTime.Now.Ticks);
            var plan = new PlanPoint[parameters.width * parameters.height];
            var missing = new List<int>();
            var edge = volume.chunkEdgeLength;
            var count = ChunkCount;
            for (var j = 0; j < parameters.height; j++)
            {
                for (var i = 0; i < parameters.width; i++)
                {
                    var position = parameters.origin + i * parameters.dx + j * parameters.dy;
                    // NaN casts to a negative index and is skipped with the points outside.
                    int x = SampleIndex(position.x, 0), y = SampleIndex(position.y, 1), z = SampleIndex(position.z, 2);
                    if (x < 0 || y < 0 || z < 0 || x >= volume.samples.x || y >= volume.samples.y || z >= volume.samples.z)
                    {
                        continue;
                    }

                    var chunkIndex = x / edge + count.x * (y / edge + count.y * (z / edge));
                    plan[j * parameters.width + i] = new PlanPoint { sampled = true, chunkIndex = chunkIndex, dataIndex = x % edge + edge * (y % edge + edge * (z % edge)) };
                    if (!m_cache.IsIn(chunkIndex) && !missing.Contains(chunkIndex))
                    {
                        missing.Add(chunkIndex);
                    }
                }
            }

            if (missing.Count > 0)
            {
                var indexes = missing.ToArray();
                var bytes = await ReadChunks(indexes, m_converter.chunkSizeInBytes);
                for (var k = 0; k < indexes.Length && bytes != null && (k + 1) * m_converter.chunkSizeInBytes <= bytes.Length; k++)
                {
                    m_cache.Set(indexes[k], m_converter.convert(bytes, k));
                }
            }

            var result = new TextureData
            {
                Data = new NativeArray<Color32>(plan.Length, Allocator.Persistent),
                RasterizationParams = parameters
            };
            Fill(plan, result.Data);
            m_cache.Recycle();
            return result;
        }

        private int SampleIndex(float position, int axis) =>
            (int)Math.Round(position / volume.size[axis] * (volume.samples[axis] - 1));

        private unsafe void Fill(PlanPoint[] plan, NativeArray<Color32> pixels)
        {
            var chunks = m_cache.AsNativeArray();
            var range = volume.dataRange;
            for (var p = 0; p < plan.Length; p++)
            {
                var point = plan[p];
                var data = point.sampled ? chunks[point.chunkIndex].data : null;
                var value = data == null ? float.NaN : data[point.dataIndex];
                if (float.IsNaN(value))
                {
                    pixels[p] = new Color32(0, 0, 0, 0);
                    continue;
                }

                var grey = (byte)(Mathf.Clamp01(range.delta == 0 ? 0f : (value - range.minimum) / range.delta) * 255f);
                pixels[p] = new Color32(grey, grey, grey, 255);
            }
        }

        protected virtual void OnDestroy()
        {
            m_cache?.Dispose();
            m_cache = null;
        }
    }
}
