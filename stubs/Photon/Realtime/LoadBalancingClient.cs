// Stand-in for Photon.Realtime.LoadBalancingClient (Photon Realtime): the client behind PhotonNetwork, with its event hook.
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        public LoadBalancingPeer LoadBalancingPeer { get; } = new LoadBalancingPeer();
        public event Action<EventData> EventReceived;

        /// <summary>Ends the session with the given cause (a dropped network: ClientTimeout), the callbacks as PUN calls them.</summary>
        public void Disconnect(DisconnectCause cause = DisconnectCause.DisconnectByClientLogic) => Photon.Pun.PhotonNetwork.Disconnect(cause);

        internal void RaiseEventReceived(EventData e) => EventReceived?.Invoke(e);
    }
}
