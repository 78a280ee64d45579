// Stand-in for UnityEngine.EventSystems.IDragHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
}
