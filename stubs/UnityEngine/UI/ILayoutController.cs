// Stand-in for UnityEngine.UI.ILayoutController (Unity UI: a layout interface).
namespace UnityEngine.UI
{
    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }
}
