// Stand-in for UnityEngine.UI.ILayoutIgnorer (Unity UI: a layout interface).
namespace UnityEngine.UI
{
    public interface ILayoutIgnorer { bool ignoreLayout { get; } }
}
