// Hand-written members beside the flatc output (Data.fbs): entity metadata by key, binary serialization of the
// entity root, and the colour-table limit strategy values (ColorTable.LimitStrategy is an int, as ColorSet keeps it).
using System.Collections.Generic;
using System.Linq;
using Google.FlatBuffers;

namespace Talneto.LanraTix.Data.Domain
{
    public partial class EntityT
    {
        public byte[] SerializeToBinary()
        {
            var builder = new FlatBufferBuilder(1024);
            builder.Finish(Entity.Pack(builder, this).Value);
            return builder.SizedByteArray();
        }

        /// <summary>Replaces the value of an existing key, else appends the pair.</summary>
        public void SetMetadata(string key, string value)
        {
            Metadata ??= new List<MetadataT>();
            var entry = Metadata.FirstOrDefault(x => x.Key == key);
            if (entry == null) Metadata.Add(new MetadataT { Key = key, Value = value });
            else entry.Value = value;
        }

        public bool TryGetMetadata(string key, out string value)
        {
            value = Metadata?.FirstOrDefault(x => x.Key == key)?.Value;
            return Metadata != null && Metadata.Any(x => x.Key == key);
        }
    }

    public static class LimitStrategy
    {
        public const int UseAbsoluteAndDeviationTileLimit = 3;
    }
}
