// Stand-in for DG.Tweening.DOTweenModuleUnityVersion (DOTween): awaiting a tween.
using System.Threading.Tasks;

namespace DG.Tweening
{
    public static class DOTweenModuleUnityVersion
    {
        // Completes when the tween is complete or killed; continues on the caller's context each frame.
        public static async Task AsyncWaitForCompletion(this Tween t)
        {
            while (t.active && !t.isComplete) await Task.Yield();
        }
    }
}
