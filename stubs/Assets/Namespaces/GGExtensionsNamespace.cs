// Stand-in for the GG.Extensions namespace (a store asset's extensions), imported but not used by the code: it only has to exist.
namespace GG.Extensions
{
    internal static class GGExtensionsNamespace { }
}
