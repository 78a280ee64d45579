// Stand-in for TriLibCore.Extensions.StreamExtensions (TriLib 2): stream helpers.
using System.IO;

namespace TriLibCore.Extensions
{
    public static class StreamExtensions
    {
        public static byte[] ReadBytes(this Stream stream)
        {
            using var ms = new MemoryStream();
            stream.CopyTo(ms);
            return ms.ToArray();
        }
    }
}
