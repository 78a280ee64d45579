// Stand-in for Photon.Realtime.RoomOptions (Photon Realtime): options for a new room.
namespace Photon.Realtime
{
    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers;
        public int PlayerTtl;
        public int EmptyRoomTtl;
        public bool CleanupCacheOnLeave { get; set; } = true;
        public bool PublishUserId;
        public bool DeleteNullProperties;
    }
}
