// Stand-in for the UIManipulationTools.Scripts namespace (a copied-in manipulation tools folder), imported but not used by the code: it only has to exist.
namespace UIManipulationTools.Scripts
{
    internal static class UIManipulationToolsScriptsNamespace { }
}
