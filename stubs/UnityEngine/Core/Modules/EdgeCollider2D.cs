// Stand-in for UnityEngine.EdgeCollider2D (Unity engine): holds its points; no 2D physics.
namespace UnityEngine
{
    public sealed class EdgeCollider2D : Behaviour
    {
        public Vector2[] points { get; set; } = { Vector2.zero, Vector2.zero };
    }
}
