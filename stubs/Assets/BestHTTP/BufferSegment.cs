// Stand-in for Best.HTTP.Shared.PlatformSupport.Memory.BufferSegment (Best HTTP): a slice of a byte array.
namespace Best.HTTP.Shared.PlatformSupport.Memory
{
    public readonly struct BufferSegment
    {
        public readonly byte[] Data;
        public readonly int Offset;
        public readonly int Count;

        public BufferSegment(byte[] data, int offset, int count)
        {
            Data = data;
            Offset = offset;
            Count = count;
        }
    }
}
