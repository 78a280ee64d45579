// Stand-in for DG.Tweening.Core.DOSetter (DOTween): writes the tweened value.
namespace DG.Tweening.Core
{
    public delegate void DOSetter<in T>(T pNewValue);
}
