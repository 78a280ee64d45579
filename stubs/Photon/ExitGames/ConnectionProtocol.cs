// Stand-in for ExitGames.Client.Photon.ConnectionProtocol (Photon): the transport protocols.
namespace ExitGames.Client.Photon
{
    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1, WebSocket = 4, WebSocketSecure = 5 }
}
