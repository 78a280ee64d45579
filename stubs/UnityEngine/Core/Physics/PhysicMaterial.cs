// Stand-in for UnityEngine.PhysicMaterial (Unity engine): holds friction and bounciness.
namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
        public float bounciness { get; set; }
    }
}
