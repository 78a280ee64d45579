// Stand-in for Photon.Pun.PhotonMessageInfo (Photon PUN 2): who sent an RPC or serialized update, and when.
using Photon.Realtime;

namespace Photon.Pun
{
    public struct PhotonMessageInfo
    {
        private readonly int m_timeInt;
        public readonly Player Sender;
        public readonly PhotonView photonView;

        public PhotonMessageInfo(Player player, int timestamp, PhotonView view)
        {
            Sender = player;
            m_timeInt = timestamp;
            photonView = view;
        }

        public double SentServerTime => (uint)m_timeInt / 1000.0;
    }
}
