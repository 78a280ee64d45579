// Stand-in for DG.Tweening.Plugins.Options.FloatOptions (DOTween): options of tweens of float values.
namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions : IPlugOptions
    {
    }
}
