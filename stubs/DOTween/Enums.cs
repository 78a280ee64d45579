// Stand-in for DG.Tweening's small enums (DOTween): LoopType, UpdateType, RotateMode.
namespace DG.Tweening
{
    public enum LoopType { Restart, Yoyo, Incremental }

    public enum UpdateType { Normal, Late, Fixed, Manual }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }
}
