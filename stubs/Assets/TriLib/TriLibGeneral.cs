// Stand-in for the TriLibCore.General namespace (TriLib 2), imported but not used by the code.
namespace TriLibCore.General
{
    internal static class TriLibGeneralNamespace { }
}
