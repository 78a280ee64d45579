// Stand-in for Photon.Realtime.IOnEventCallback (Photon Realtime): a callback interface; PhotonNetwork calls it on registered targets from the frame loop.
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public interface IOnEventCallback
    {
        void OnEvent(EventData photonEvent);
    }
}
