// Stand-in for UnityEngine.XR.ARSubsystems.PlaneAlignmentExtensions (AR Foundation).
namespace UnityEngine.XR.ARSubsystems
{
    public static class PlaneAlignmentExtensions
    {
        public static bool IsHorizontal(this PlaneAlignment alignment) => alignment == PlaneAlignment.HorizontalUp || alignment == PlaneAlignment.HorizontalDown;
        public static bool IsVertical(this PlaneAlignment alignment) => alignment == PlaneAlignment.Vertical;
    }
}
