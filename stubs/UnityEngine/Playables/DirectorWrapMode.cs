// Stand-in for UnityEngine.Playables.DirectorWrapMode (Unity playables).
namespace UnityEngine.Playables
{
    public enum DirectorWrapMode { Hold, Loop, None }
}
