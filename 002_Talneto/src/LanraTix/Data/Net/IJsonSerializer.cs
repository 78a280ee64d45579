using System;

namespace Talneto.LanraTix.Data.Net
{
    /// <summary>Turns the repository's JSON documents (refs, commits, trees) into objects and back, as UTF-8 bytes.</summary>
    public interface IJsonSerializer
    {
        object Deserialize(Type type, byte[] content);

        byte[] Serialize(object value);
    }
}
