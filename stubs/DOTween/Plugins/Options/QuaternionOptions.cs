// Stand-in for DG.Tweening.Plugins.Options.QuaternionOptions (DOTween): options of tweens of rotations.
namespace DG.Tweening.Plugins.Options
{
    public struct QuaternionOptions : IPlugOptions
    {
        public RotateMode rotateMode;
    }
}
