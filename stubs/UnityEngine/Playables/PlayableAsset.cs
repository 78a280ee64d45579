// Stand-in for UnityEngine.Playables.PlayableAsset (Unity playables): an asset a director plays, with its duration.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0d;
    }
}
