// Stand-in for Photon.Realtime.ILobbyCallbacks (Photon Realtime): a callback interface; PhotonNetwork calls it on registered targets from the frame loop.
using System.Collections.Generic;

namespace Photon.Realtime
{
    public interface ILobbyCallbacks
    {
        void OnJoinedLobby();
        void OnRoomListUpdate(List<RoomInfo> roomList);
    }
}
