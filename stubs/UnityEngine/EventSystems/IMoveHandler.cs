// Stand-in for UnityEngine.EventSystems.IMoveHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
}
