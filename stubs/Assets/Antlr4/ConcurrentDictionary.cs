// Stand-in for Antlr4.Runtime.Sharpen.ConcurrentDictionary (the net35 Antlr4 runtime's copy): the BCL's ConcurrentDictionary.
namespace Antlr4.Runtime.Sharpen
{
    public class ConcurrentDictionary<TKey, TValue> : System.Collections.Concurrent.ConcurrentDictionary<TKey, TValue>
    {
    }
}
