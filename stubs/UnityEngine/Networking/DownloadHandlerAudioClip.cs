// Stand-in for UnityEngine.Networking.DownloadHandlerAudioClip (Unity engine): the body as an AudioClip (no decoding: an empty clip).
namespace UnityEngine.Networking
{
    public class DownloadHandlerAudioClip : DownloadHandler
    {
        private readonly string m_Url;
        private AudioClip m_Clip;

        public DownloadHandlerAudioClip(string url, AudioType audioType) { m_Url = url; }
        public bool compressed { get; set; }

        public AudioClip audioClip
        {
            get
            {
                if (m_Clip == null && m_Data != null) m_Clip = AudioClip.Create(System.IO.Path.GetFileNameWithoutExtension(m_Url), 1, 1, 44100, false);
                return m_Clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) => (www?.downloadHandler as DownloadHandlerAudioClip)?.audioClip;
    }
}
