// Stand-in for UnityEngine.WaitForFixedUpdate (Unity engine): a coroutine wait, resumed by the EngineLoop.
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction { }
}
