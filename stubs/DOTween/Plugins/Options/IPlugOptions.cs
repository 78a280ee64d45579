// Stand-in for DG.Tweening.Plugins.Options.IPlugOptions (DOTween): the options of a tween's value plugin.
namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions { }
}
