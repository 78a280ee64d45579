using System;
using System.Buffers;
using System.IO;
using System.IO.MemoryMappedFiles;
using Google.FlatBuffers;

namespace Talneto.LanraTix.Platform.Core.Cloud.Repository
{
    /// <summary>
    /// Exposes a read-only file as FlatBuffers memory through a memory map, avoiding a full copy
    /// into the managed heap.
    /// </summary>
    internal sealed class MemoryMappedByteBufferAllocator : ByteBufferAllocator, IDisposable
    {
        private readonly MemoryMappedFile m_file;
        private readonly MemoryMappedViewAccessor m_view;
        private readonly UnmanagedMemoryManager m_memory;
        private unsafe byte* m_pointer;

        public unsafe MemoryMappedByteBufferAllocator(FileStream fileStream)
        {
#if !ENABLE_SPAN_T
            // The served Google.FlatBuffers build reads through a byte[] Buffer only, so ReadMapped falls back to memory.
            throw new NotSupportedException("This FlatBuffers build cannot read a mapped span");
#endif
            var length = fileStream.Length;
            // Span lengths are int, and an empty file cannot be mapped, so only 1 to int.MaxValue
            // bytes are accepted.
            if (length is <= 0 or > int.MaxValue)
            {
                throw new NotSupportedException(
                    $"Cannot map a blob of {length} bytes as a flatbuffer");
            }

            // Capacity 0 maps the whole file; leaveOpen false means disposing the map also closes
            // the stream.
            m_file = MemoryMappedFile.CreateFromFile(
                fileStream, null, 0, MemoryMappedFileAccess.Read,
                HandleInheritability.None, false);
            m_view = m_file.CreateViewAccessor(0, length, MemoryMappedFileAccess.Read);
            m_view.SafeMemoryMappedViewHandle.AcquirePointer(ref m_pointer);
            // The acquired pointer is to the start of the mapped page, so the view's offset must
            // be added to reach byte 0 of the file.
            m_pointer += m_view.PointerOffset;
            Length = (int)length;

            m_memory = new UnmanagedMemoryManager(m_pointer, Length);
        }

#if ENABLE_SPAN_T
        public override unsafe Span<byte> Span => new(m_pointer, Length);

        public override unsafe ReadOnlySpan<byte> ReadOnlySpan => new(m_pointer, Length);

        public override Memory<byte> Memory => m_memory.Memory;

        public override ReadOnlyMemory<byte> ReadOnlyMemory => m_memory.Memory;
#endif

        /// <summary>
        /// Growing would require writing to the map, which is opened read-only.
        /// </summary>
        public override void GrowFront(int newSize)
        {
            throw new NotSupportedException("A memory-mapped flatbuffer is read-only");
        }

        public unsafe void Dispose()
        {
            // Pointer release happens once and before the view is disposed; calling Dispose again
            // skips it.
            if (m_pointer != null)
            {
                m_pointer = null;
                m_view.SafeMemoryMappedViewHandle.ReleasePointer();
            }

            m_view.Dispose();
            m_file.Dispose();
        }

        /// <summary>
        /// Wraps the mapped pointer as Memory; pinning is a no-op because the mapping never moves.
        /// </summary>
        private sealed unsafe class UnmanagedMemoryManager : MemoryManager<byte>
        {
            private readonly byte* m_pointer;
            private readonly int m_length;

            public UnmanagedMemoryManager(byte* pointer, int length)
            {
                m_pointer = pointer;
                m_length = length;
            }

            public override Span<byte> GetSpan()
            {
                return new Span<byte>(m_pointer, m_length);
            }

            public override MemoryHandle Pin(int elementIndex = 0)
            {
                return new MemoryHandle(
                    m_pointer + elementIndex, default, null);
            }

            public override void Unpin()
            {
                // memory map remains pinned until the end of its lifetime
            }

            protected override void Dispose(bool disposing)
            {
                // memory map remains valid until explicitly disposed
            }
        }
    }
}
