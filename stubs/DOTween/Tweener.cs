// Stand-in for DG.Tweening.Tweener (DOTween): a tween that changes one value.
namespace DG.Tweening
{
    public abstract class Tweener : Tween
    {
        internal bool hasFrom;
    }
}
