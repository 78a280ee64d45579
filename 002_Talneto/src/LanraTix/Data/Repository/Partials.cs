// Hand-written member beside the flatc output (Data.fbs): the lower-case hex text of a hash, as objects are named.
using System.Linq;

namespace Talneto.LanraTix.Data.Repository
{
    public partial class HashUnion
    {
        public string ToHashString() => Type == Hash.Sha256Hash && AsSha256Hash()?.Data != null
            ? string.Concat(AsSha256Hash().Data.Select(b => b.ToString("x2")))
            : new string('0', 64);
    }
}
