// Stand-in for the TriLibCore.Utils namespace (TriLib 2), imported but not used by the code.
namespace TriLibCore.Utils
{
    internal static class TriLibUtilsNamespace { }
}
