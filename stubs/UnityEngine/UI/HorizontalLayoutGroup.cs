// Stand-in for UnityEngine.UI.HorizontalLayoutGroup (Unity UI).
namespace UnityEngine.UI
{
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
}
