// Stand-in for Photon.Pun.IPunObservable (Photon PUN 2).
namespace Photon.Pun
{
    public interface IPunObservable
    {
        void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
    }
}
