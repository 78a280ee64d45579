// Stand-in for Photon.Voice.AudioInEnumerator (Photon Voice 2): the microphone list, empty as there is no device.
namespace Photon.Voice
{
    public class AudioInEnumerator
    {
        public int Count => 0;
        public string NameAtIndex(int i) => null;
        public void Refresh() { }
    }
}
