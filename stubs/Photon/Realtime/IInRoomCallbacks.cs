// Stand-in for Photon.Realtime.IInRoomCallbacks (Photon Realtime): a callback interface; PhotonNetwork calls it on registered targets from the frame loop.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }
}
