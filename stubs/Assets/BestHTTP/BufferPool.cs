// Stand-in for Best.HTTP.Shared.PlatformSupport.Memory.BufferPool (Best HTTP): hands out byte arrays of at least the asked size.
using System.Buffers;

namespace Best.HTTP.Shared.PlatformSupport.Memory
{
    public static class BufferPool
    {
        public static byte[] Get(long size, bool canBeLarger) => canBeLarger ? ArrayPool<byte>.Shared.Rent((int)size) : new byte[size];
    }
}
