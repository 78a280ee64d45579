// Stand-in for UnityEngine.XR.ARSubsystems.PlaneAlignment (AR Foundation): a plane's orientation.
namespace UnityEngine.XR.ARSubsystems
{
    public enum PlaneAlignment { None, HorizontalUp, HorizontalDown, Vertical, NotAxisAligned }
}
