// Stand-in for DG.Tweening.Core.DOGetter (DOTween): reads the tweened value.
namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
}
