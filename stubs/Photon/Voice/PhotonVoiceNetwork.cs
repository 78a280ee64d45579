// Stand-in for Photon.Voice.PUN.PhotonVoiceNetwork (Photon Voice 2): the voice connection beside PUN; it holds its settings and sends no audio.
using ExitGames.Client.Photon;
using Photon.Voice.Unity;
using UnityEngine;

namespace Photon.Voice.PUN
{
    public class PhotonVoiceNetwork : MonoBehaviour
    {
        public Recorder PrimaryRecorder { get; set; }
        public bool AutoConnectAndJoin = true;
        public bool AutoLeaveAndDisconnect = true;
        public bool AutoCreateSpeakerIfNotFound = true;
        public DebugLevel LogLevel { get; set; }
        public int KeepAliveInBackground { get; set; } = 60000;
        public bool ApplyDontDestroyOnLoad = true;
    }
}
