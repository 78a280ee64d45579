// Stand-in for Photon.Realtime.LoadBalancingClient (Photon Realtime): the client behind PhotonNetwork, with its event hook.
using System;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        public LoadBalancingPeer LoadBalancingPeer { get; } = new LoadBalancingPeer();
        public event Action<EventData> EventReceived;

        internal void RaiseEventReceived(EventData e) => EventReceived?.Invoke(e);
    }
}
