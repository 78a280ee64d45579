// Stand-in for Photon.Pun.ServerSettings (Photon PUN 2): the connection settings PhotonNetwork uses.
using Photon.Realtime;

namespace Photon.Pun
{
    public class ServerSettings
    {
        public AppSettings AppSettings = new AppSettings();
    }
}
