// Stand-in for UnityEngine.EventSystems.ISelectHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
}
