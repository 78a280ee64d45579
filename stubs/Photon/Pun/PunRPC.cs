// Stand-in for Photon.Pun.PunRPC (Photon PUN 2): marks a method callable through PhotonView.RPC.
using System;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public class PunRPC : Attribute { }
}
