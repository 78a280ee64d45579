/*
 * Supplies cross-section chunks from a remote seismic item. The requested chunk indexes and chunk
 * size go to the item's Loader, and the stream it returns is read to its end into one byte array.
 * A missing item, loader or stream yields null rather than an exception.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Objects;

namespace Talneto.LanraTix.Platform.Unity.Mathematics.Geometry.CrossSection
{
    /// <summary>
    /// Reads chunks through the seismic item's loader, which returns them in the order asked.
    /// </summary>
    public class RemoteCrossSectionVolume : CrossSectionVolumeBase
    {
        public Seismic Seismic;

        protected override bool IsLocal => false;

        protected override async Task<byte[]> ReadChunks(int[] indexes, int chunkSizeInBytes)
        {
            if (Seismic?.Loader == null) return null;
            var stream = await Seismic.Loader(new Seismic.ChunkLoader { Indexes = indexes, ChunkSize = chunkSizeInBytes }, CancellationToken.None);
            if (stream == null) return null;
            using (stream)
            {
                var memory = new MemoryStream();
                await stream.CopyToAsync(memory);
                return memory.ToArray();
            }
        }
    }
}
