// Stand-in for UnityEngine.WaitForEndOfFrame (Unity engine): a coroutine wait, resumed by the EngineLoop.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction { }
}
