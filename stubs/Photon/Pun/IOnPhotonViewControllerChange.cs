// Stand-in for Photon.Pun.IOnPhotonViewControllerChange (Photon PUN 2): a view's controller changed.
using Photon.Realtime;

namespace Photon.Pun
{
    public interface IOnPhotonViewControllerChange : IPhotonViewCallback
    {
        void OnControllerChange(Player newController, Player previousController);
    }
}
