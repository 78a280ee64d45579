// Stand-in for UnityEngine.EventSystems.IDeselectHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
}
