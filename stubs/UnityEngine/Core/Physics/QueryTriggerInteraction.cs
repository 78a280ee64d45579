// Stand-in for UnityEngine.QueryTriggerInteraction (Unity engine).
namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
}
