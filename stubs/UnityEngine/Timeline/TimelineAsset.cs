// Stand-in for UnityEngine.Timeline.TimelineAsset (Unity Timeline): a timeline with its duration (no tracks are evaluated).
using UnityEngine.Playables;

namespace UnityEngine.Timeline
{
    public class TimelineAsset : PlayableAsset
    {
        public double fixedDuration { get; set; }
        public override double duration => fixedDuration;
    }
}
