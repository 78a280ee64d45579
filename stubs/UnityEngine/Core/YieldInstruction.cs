// Stand-in for UnityEngine.YieldInstruction (Unity engine): the base of what a coroutine yields.
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
