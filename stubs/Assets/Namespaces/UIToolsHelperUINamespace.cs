// Stand-in for the UITools.HelperUI namespace (a copied-in UI tools folder), imported but not used by the code: it only has to exist.
namespace UITools.HelperUI
{
    internal static class UIToolsHelperUINamespace { }
}
