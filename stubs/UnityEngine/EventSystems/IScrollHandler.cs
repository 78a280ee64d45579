// Stand-in for UnityEngine.EventSystems.IScrollHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }
}
