// Stand-in for Meta.WitAi.Events.WitTranscriptionEvent (Meta Voice SDK): a transcription text event.
using UnityEngine.Events;

namespace Meta.WitAi.Events
{
    public class WitTranscriptionEvent : UnityEvent<string> { }
}
