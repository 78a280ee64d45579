/*
 * Wraps a download as a forward-only, read-only stream. It counts the bytes read and reports each
 * non-empty read to a progress sink. It owns the inner stream and an optional cancellation source:
 * async reads stop when either the caller's token or that source is cancelled, and disposing the
 * wrapper disposes both.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Client.Data.Repository.Net
{
    /// <summary>Read-only view of a download that reports the bytes read and owns the download's cancellation.</summary>
    public sealed class ProgressStream : Stream
    {
        private readonly Stream m_inner;
        private readonly long m_length;
        private readonly IProgress<long> m_progress;
        private readonly CancellationTokenSource m_cancellation;
        /// <summary>
        /// Running total of bytes read; Position returns it and cannot be set.
        /// </summary>
        private long m_position;

        public ProgressStream(Stream inner, long length, IProgress<long> progress, CancellationTokenSource cancellation)
        {
            m_inner = inner;
            m_length = length;
            m_progress = progress;
            m_cancellation = cancellation;
        }

        public override bool CanRead => true;
        public override bool CanSeek => false;
        public override bool CanWrite => false;
        /// <summary>
        /// The length given at construction, not measured from the inner stream.
        /// </summary>
        public override long Length => m_length;
        public override long Position { get => m_position; set => throw new NotSupportedException(); }

        public override int Read(byte[] buffer, int offset, int count) => Count(m_inner.Read(buffer, offset, count));

        public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken token = default)
        {
            // A null owned source leaves only the caller's token. The linked source is disposed
            // after every read, so no registration outlives the call.
            using var linked = CancellationTokenSource.CreateLinkedTokenSource(token, m_cancellation?.Token ?? default);
            return Count(await m_inner.ReadAsync(buffer, linked.Token));
        }

        /// <summary>
        /// The array overload forwards to the memory overload, so both count bytes the same way.
        /// </summary>
        public override Task<int> ReadAsync(byte[] buffer, int offset, int count, CancellationToken token) =>
            ReadAsync(buffer.AsMemory(offset, count), token).AsTask();

        private int Count(int read)
        {
            m_position += read;
            // Each report carries the size of that read, not the running total; a read of 0, the
            // end of the stream, reports nothing.
            if (read > 0) m_progress?.Report(read);
            return read;
        }

        public override void Flush() { }
        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
        public override void SetLength(long value) => throw new NotSupportedException();
        public override void Write(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_inner.Dispose();
                m_cancellation?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
