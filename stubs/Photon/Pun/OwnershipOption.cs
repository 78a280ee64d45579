// Stand-in for Photon.Pun.OwnershipOption (Photon PUN 2): how a view's ownership can change.
namespace Photon.Pun
{
    public enum OwnershipOption { Fixed, Takeover, Request }
}
