// Stand-in for UnityEngine.EventSystems.ICancelHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
}
