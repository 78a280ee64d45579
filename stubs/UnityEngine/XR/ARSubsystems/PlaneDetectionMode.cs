// Stand-in for UnityEngine.XR.ARSubsystems.PlaneDetectionMode (AR Foundation): which planes to detect.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum PlaneDetectionMode { None = 0, Horizontal = 1, Vertical = 2 }
}
