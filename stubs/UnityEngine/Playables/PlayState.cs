// Stand-in for UnityEngine.Playables.PlayState (Unity playables).
namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }
}
