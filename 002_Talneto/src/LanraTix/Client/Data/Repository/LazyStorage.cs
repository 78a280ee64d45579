/*
 * Serves repository objects by hash from the disk store. Any object the disk does not yet hold is
 * first downloaded from remote storage and written to disk, so both readers always read from disk.
 * Opening a stream and reading all bytes go through the same ensure step.
 */
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository.IO;
using Talneto.LanraTix.Client.Data.Repository.Net;

namespace Talneto.LanraTix.Client.Data.Repository
{
    /// <summary>Reads objects from disk, downloading from the remote storage first what the disk lacks.</summary>
    public sealed class LazyStorage
    {
        private readonly RemoteStorage m_remote;

        public LazyStorage(DiskFileSource disk, RemoteStorage remote)
        {
            Disk = disk;
            m_remote = remote;
        }

        public DiskFileSource Disk { get; }

        public async Task<Stream> OpenAsync(IHash hash, CancellationToken token = default)
        {
            await EnsureAsync(hash, token);
            return Disk.Open(hash);
        }

        public async Task<byte[]> ReadAllBytesAsync(IHash hash)
        {
            // No cancellation token is taken here, so a download started by this call runs with
            // the default token.
            await EnsureAsync(hash, default);
            return Disk.ReadAllBytes(hash);
        }

        /// <summary>
        /// Only a hash missing on disk causes a download; a hash already present is used as it is.
        /// The download is fully written to disk before the caller reads, so a later call for the
        /// same hash is served locally.
        /// </summary>
        private async Task EnsureAsync(IHash hash, CancellationToken token)
        {
            if (Disk.Contains(hash)) return;
            var content = await m_remote.ReadAsync(hash);
            await using var stream = await content.ReadAsStreamAsync();
            await Disk.WriteAsync(hash, stream, token);
        }
    }
}
