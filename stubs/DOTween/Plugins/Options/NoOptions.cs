// Stand-in for DG.Tweening.Plugins.Options.NoOptions (DOTween): options of tweens of values without options.
namespace DG.Tweening.Plugins.Options
{
    public struct NoOptions : IPlugOptions
    {
    }
}
