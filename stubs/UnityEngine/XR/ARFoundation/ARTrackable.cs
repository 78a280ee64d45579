// Stand-in for UnityEngine.XR.ARFoundation.ARTrackable (AR Foundation): something the AR session tracks.
namespace UnityEngine.XR.ARFoundation
{
    public abstract class ARTrackable : MonoBehaviour
    {
    }
}
