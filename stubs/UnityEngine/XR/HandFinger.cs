// Stand-in for UnityEngine.XR.HandFinger (Unity XR): the fingers of a hand.
namespace UnityEngine.XR
{
    public enum HandFinger { Thumb, Index, Middle, Ring, Pinky }
}
