// Stand-in for UnityEngine.UI.ILayoutGroup (Unity UI: a layout interface).
namespace UnityEngine.UI
{
    public interface ILayoutGroup : ILayoutController { }
}
