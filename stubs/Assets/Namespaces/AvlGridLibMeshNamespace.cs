// Stand-in for the AVL.GridLib.Mesh namespace (AVL GridLib, an outside grid library), imported but not used by the code: it only has to exist.
namespace AVL.GridLib.Mesh
{
    internal static class AvlGridLibMeshNamespace { }
}
