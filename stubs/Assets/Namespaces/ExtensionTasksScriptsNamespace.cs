// Stand-in for the Extension.Tasks.Scripts namespace (a copied-in task extensions folder), imported but not used by the code: it only has to exist.
namespace Extension.Tasks.Scripts
{
    internal static class ExtensionTasksScriptsNamespace { }
}
