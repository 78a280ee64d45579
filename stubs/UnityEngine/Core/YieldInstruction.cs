// Stand-in for UnityEngine.YieldInstruction (Unity engine): the base of the waits a coroutine may yield.
namespace UnityEngine
{
    public class YieldInstruction { }
}
