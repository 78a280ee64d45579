using System.IO;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.IO;

namespace Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection
{
    /// <summary>
    /// Reads chunks from the volume's folder under the streaming assets (the seismic item's Path, beside its
    /// index.json): its file voxel-data holds them back to back, chunk i at i * chunk size.
    /// </summary>
    public class LocalCrossSectionVolume : CrossSectionVolumeBase
    {
        public string path;

        protected override bool IsLocal => true;

        protected override async Task<byte[]> ReadChunks(int[] indexes, int chunkSizeInBytes)
        {
            var bytes = new byte[indexes.Length * chunkSizeInBytes];
            using var stream = StreamingAssetsFile.OpenRead(Path.Combine(path, "voxel-data"));
            for (var k = 0; k < indexes.Length; k++)
            {
                stream.Seek((long)indexes[k] * chunkSizeInBytes, SeekOrigin.Begin);
                var read = 0;
                while (read < chunkSizeInBytes)
                {
                    var n = await stream.ReadAsync(bytes, k * chunkSizeInBytes + read, chunkSizeInBytes - read);
                    if (n == 0) break;
                    read += n;
                }
            }

            return bytes;
        }
    }
}
