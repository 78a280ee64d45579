// Stand-in for Photon.Realtime.AppSettings (Photon Realtime): connection settings.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppVersion;
        public string FixedRegion;
        public bool UseNameServer = true;
        public string Server;
        public int Port;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
        public DebugLevel NetworkLogging = DebugLevel.ERROR;
    }
}
