// Stand-in for Photon.Pun.IPhotonViewCallback (Photon PUN 2).
namespace Photon.Pun
{
    public interface IPhotonViewCallback
    {
    }
}
