// Stand-in for UnityEngine.EventSystems.IBeginDragHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
}
