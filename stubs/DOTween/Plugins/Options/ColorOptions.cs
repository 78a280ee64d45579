// Stand-in for DG.Tweening.Plugins.Options.ColorOptions (DOTween): options of tweens of color values.
namespace DG.Tweening.Plugins.Options
{
    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
    }
}
