// Stand-in for UnityEngine.MeshRenderer (Unity engine): draws nothing; holds its materials.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
