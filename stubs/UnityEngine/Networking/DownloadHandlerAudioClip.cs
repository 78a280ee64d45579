// Stand-in for UnityEngine.Networking.DownloadHandlerAudioClip (Unity engine): the body as an AudioClip; a WAV body gives
// its channels, rate and sample count (no samples decoded), anything else a one-sample clip.
namespace UnityEngine.Networking
{
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string m_Url;
        private AudioClip m_Clip;

        /// <summary>
        /// In this stub, audioType is ignored and compressed has no effect. Unity uses the audio
        /// type to choose a decoder, while this stub always looks for a RIFF header and otherwise
        /// makes a one-sample clip.
        /// </summary>
        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; }
        public bool compressed { get; set; }

        public AudioClip audioClip
        {
            get
            {
                if (m_Clip == null && m_Data != null)
                {
                    var (samples, channels, rate) = (1, 1, 44100);
                    if (m_Data.Length >= 44 && System.Text.Encoding.ASCII.GetString(m_Data, 0, 4) == "RIFF")
                        for (var i = 12; i + 8 <= m_Data.Length; i += 8 + System.BitConverter.ToInt32(m_Data, i + 4))
                        {
                            var id = System.Text.Encoding.ASCII.GetString(m_Data, i, 4);
                            if (id == "fmt ") (channels, rate) = (System.BitConverter.ToInt16(m_Data, i + 10), System.BitConverter.ToInt32(m_Data, i + 12));
                            if (id == "data") { samples = System.BitConverter.ToInt32(m_Data, i + 4) / (channels * System.BitConverter.ToInt16(m_Data, 34) / 8); break; }
                        }
                    m_Clip = AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(m_Url), samples, channels, rate, false);
                }
                return m_Clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www?.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }
}
