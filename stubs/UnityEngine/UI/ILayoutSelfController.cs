// Stand-in for UnityEngine.UI.ILayoutSelfController (Unity UI: a layout interface).
namespace UnityEngine.UI
{
    public interface ILayoutSelfController : ILayoutController { }
}
