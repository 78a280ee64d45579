// Stand-in for Meta.WitAi.Dictation.Events.DictationEvents (Meta Voice SDK): the dictation's transcription events.
using Meta.WitAi.Events;

namespace Meta.WitAi.Dictation
{
    public class DictationEvents
    {
        public WitTranscriptionEvent OnPartialTranscription = new WitTranscriptionEvent();
        public WitTranscriptionEvent OnFullTranscription = new WitTranscriptionEvent();
    }
}
