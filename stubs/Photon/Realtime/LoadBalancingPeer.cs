// Stand-in for Photon.Realtime.LoadBalancingPeer (Photon Realtime): the client's peer.
namespace Photon.Realtime
{
    public class LoadBalancingPeer : ExitGames.Client.Photon.PhotonPeer
    {
    }
}
