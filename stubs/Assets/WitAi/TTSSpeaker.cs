// Stand-in for Meta.WitAi.TTS.Utilities.TTSSpeaker (Meta Voice SDK): text to speech; there is no audio device, so nothing is spoken.
using System.Threading.Tasks;
using UnityEngine;

namespace Meta.WitAi.TTS.Utilities
{
    public class TTSSpeaker : MonoBehaviour
    {
        public bool IsSpeaking => false;

        public Task SpeakQueuedTask(string[] textsToSpeak) => Task.CompletedTask;
        public void Stop() { }
    }
}
