// Stand-in for UnityEngine.EventSystems.IEndDragHandler (Unity UI: a handler interface ExecuteEvents calls).
namespace UnityEngine.EventSystems
{
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
