// Stand-in for UnityEngine.EventSystems.IEventSystemHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
}
