// Stand-in for Photon.Pun.RpcTarget (Photon PUN 2): who executes an RPC.
namespace Photon.Pun
{
    public enum RpcTarget { All, Others, MasterClient, AllBuffered, OthersBuffered, AllViaServer, AllBufferedViaServer }
}
