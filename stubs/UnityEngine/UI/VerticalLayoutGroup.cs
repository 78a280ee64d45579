// Stand-in for UnityEngine.UI.VerticalLayoutGroup (Unity UI).
namespace UnityEngine.UI
{
    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
