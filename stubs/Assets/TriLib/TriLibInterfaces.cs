// Stand-in for the TriLibCore.Interfaces namespace (TriLib 2), imported but not used by the code.
namespace TriLibCore.Interfaces
{
    internal static class TriLibInterfacesNamespace { }
}
