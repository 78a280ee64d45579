// Stand-in for Photon.Pun.IPunInstantiateMagicCallback (Photon PUN 2).
namespace Photon.Pun
{
    public interface IPunInstantiateMagicCallback
    {
        void OnPhotonInstantiate(PhotonMessageInfo info);
    }
}
