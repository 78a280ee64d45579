// Stand-in for UnityEngine.PhysicMaterial (Unity engine): holds friction and bounciness.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
    }
}
