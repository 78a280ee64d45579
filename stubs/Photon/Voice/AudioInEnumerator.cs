// Stand-in for Photon.Voice.AudioInEnumerator (Photon Voice 2): the microphone list, the engine's microphones as of the
// last Refresh.
namespace Photon.Voice
{
    public class AudioInEnumerator
    {
        private string[] m_Devices = UnityEngine.Microphone.devices;

        public bool IsSupported => true;
        public int Count => m_Devices.Length;
        public string NameAtIndex(int i) => i >= 0 && i < m_Devices.Length ? m_Devices[i] : null;
        public void Refresh() => m_Devices = UnityEngine.Microphone.devices;
    }
}
