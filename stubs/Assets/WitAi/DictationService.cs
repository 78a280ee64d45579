// Stand-in for Meta.WitAi.Dictation.DictationService (Meta Voice SDK): speech dictation; there is no microphone, so no
// transcription is ever raised.
using UnityEngine;

namespace Meta.WitAi.Dictation
{
    public class DictationService : MonoBehaviour
    {
        public DictationEvents DictationEvents = new DictationEvents();
        public bool Active { get; private set; }

        public void Activate() => Active = true;
        public void Deactivate() => Active = false;
    }
}
