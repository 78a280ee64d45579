using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Client.Data.Repository
{
    /// <summary>A body sent to or received from the repository service, read lazily.</summary>
    public sealed class RepositoryContent
    {
        private readonly Func<Task<Stream>> m_stream;
        private readonly Func<Task<byte[]>> m_bytes;

        public RepositoryContent(string contentType, byte[] content)
            : this(contentType, content.Length, () => Task.FromResult<Stream>(new MemoryStream(content, false)), () => Task.FromResult(content))
        {
        }

        public RepositoryContent(string contentType, long length, Func<Task<Stream>> stream, Func<Task<byte[]>> bytes = null)
        {
            ContentType = contentType;
            Length = length;
            m_stream = stream;
            m_bytes = bytes;
        }

        public string ContentType { get; }

        /// <summary>As given by the sender; 0 when not known up front.</summary>
        public long Length { get; }

        public Task<Stream> ReadAsStreamAsync() => m_stream();

        public async Task<byte[]> ReadAsByteArrayAsync()
        {
            if (m_bytes != null) return await m_bytes();
            await using var stream = await m_stream();
            using var copy = new MemoryStream();
            await stream.CopyToAsync(copy);
            return copy.ToArray();
        }
    }

    /// <summary>Progress and cancellation of the download running in this async flow (set by the importer, read by the client).</summary>
    public static class DownloadContext
    {
        private static readonly AsyncLocal<IProgress<long>> s_progress = new AsyncLocal<IProgress<long>>();
        private static readonly AsyncLocal<CancellationToken> s_token = new AsyncLocal<CancellationToken>();

        public static IProgress<long> Progress { get => s_progress.Value; set => s_progress.Value = value; }
        public static CancellationToken Token { get => s_token.Value; set => s_token.Value = value; }
    }

    /// <summary>Passes byte counts on and keeps their sum, so a failed attempt can take back what it reported.</summary>
    public sealed class CountingProgress : IProgress<long>
    {
        private readonly IProgress<long> m_inner;
        private long m_reported;

        public CountingProgress(IProgress<long> inner) => m_inner = inner;

        public long Reported => Interlocked.Read(ref m_reported);

        public void Report(long value)
        {
            Interlocked.Add(ref m_reported, value);
            m_inner?.Report(value);
        }
    }
}
