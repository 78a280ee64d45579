// Stand-in for DG.Tweening.Plugins.Options.VectorOptions (DOTween): options of tweens of vector values.
namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions : IPlugOptions
    {
    }
}
