// Stand-in for the AVL.GridLib.Utils namespace (AVL GridLib, an outside grid library), imported but not used by the code: it only has to exist.
namespace AVL.GridLib.Utils
{
    internal static class AvlGridLibUtilsNamespace { }
}
