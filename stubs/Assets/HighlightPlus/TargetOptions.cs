// Stand-in for HighlightPlus.TargetOptions (Highlight Plus): which objects an effect covers.
namespace HighlightPlus
{
    public enum TargetOptions { Children, OnlyThisObject, RootToChildren, LayerInScene, LayerInChildren, Scripting }
}
