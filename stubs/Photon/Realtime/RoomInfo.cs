// Stand-in for Photon.Realtime.RoomInfo (Photon Realtime): what the lobby lists of a room.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class RoomInfo
    {
        public string Name { get; internal set; }
        public virtual int PlayerCount { get; internal set; }
        public int MaxPlayers { get; set; }
        public bool IsOpen { get; set; } = true;
        public bool IsVisible { get; set; } = true;
        public Hashtable CustomProperties { get; } = new Hashtable();
    }
}
