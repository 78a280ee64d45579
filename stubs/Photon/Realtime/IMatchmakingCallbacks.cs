// Stand-in for Photon.Realtime.IMatchmakingCallbacks (Photon Realtime): a callback interface; PhotonNetwork calls it on registered targets from the frame loop.
namespace Photon.Realtime
{
    public interface IMatchmakingCallbacks
    {
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }
}
