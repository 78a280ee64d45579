/*
 * Converts SignalR hub messages to and from JSON with LitJson, and ends each outgoing message with
 * the record-separator byte. The constructor registers value importers on LitJson's static
 * JsonMapper, so they apply to the whole process once any encoder is created.
 */
using System;
using System.IO;
using System.Text;
using Best.HTTP.JSON.LitJson;
using Best.HTTP.Shared.PlatformSupport.Memory;
using Best.SignalR;

namespace Talneto.LanraTix.Platform.Core.Cloud.Infrastructure.Hubs
{
    internal sealed class JsonEncoder : IEncoder
    {
        private const byte RecordSeparator = 30;

        public JsonEncoder()
        {
            JsonMapper.RegisterImporter<int, long>(input => input);
            JsonMapper.RegisterImporter<long, int>(input => (int) input);
            // Rounds by adding 0.5 and then truncating: 2.5 becomes 3 and 2.4 becomes 2. But -2.7
            // becomes -2, because the cast truncates toward zero.
            JsonMapper.RegisterImporter<double, int>(input => (int)(input + 0.5d));

            JsonMapper.RegisterImporter<string, DateTime>(input => Convert.ToDateTime(input).ToUniversalTime());
            JsonMapper.RegisterImporter<double, float>(input => (float)input);

            JsonMapper.RegisterImporter<string, byte[]>(Convert.FromBase64String);
        }

        public T DecodeAs<T>(BufferSegment buffer)
        {
            using var ms = new MemoryStream(buffer.Data, buffer.Offset, buffer.Count);
            using var treader = new StreamReader(ms);
            return JsonMapper.ToObject<T>(treader);
        }

        public BufferSegment Encode<T>(T value)
        {
            var str = JsonMapper.ToJson(value);

            var count = Encoding.UTF8.GetByteCount(str);
            var buffer = BufferPool.Get(count + 1, true);

            Encoding.UTF8.GetBytes(str, 0, str.Length, buffer, 0);
            // For "{}", count is 2, so byte 2 holds the separator and the segment length is 3. The
            // pooled buffer may be longer; the segment sets the bounds.
            buffer[count] = RecordSeparator;

            const int messageSeparatorSize = 1;
            return new BufferSegment(buffer, 0, count + messageSeparatorSize);
        }

        public object? ConvertTo(Type toType, object? obj)
        {
            var str = JsonMapper.ToJson(obj);
            return JsonMapper.ToObject(toType, str);
        }
    }
}
