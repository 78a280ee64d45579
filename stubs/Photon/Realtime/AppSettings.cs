// Stand-in for Photon.Realtime.AppSettings (Photon Realtime): connection settings.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class AppSettings
    {
        public string FixedRegion;
        public ConnectionProtocol Protocol = ConnectionProtocol.Udp;
    }
}
