// Stand-in for Photon.Realtime.IConnectionCallbacks (Photon Realtime): a callback interface; PhotonNetwork calls it on registered targets from the frame loop.
namespace Photon.Realtime
{
    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
    }
}
