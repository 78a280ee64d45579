// Stand-in for UnityEngine.XR.InputTrackingState (Unity XR): which pose values a device tracks.
using System;

namespace UnityEngine.XR
{
    [Flags]
    public enum InputTrackingState : uint
    {
        None = 0, Position = 1, Rotation = 2, Velocity = 4, AngularVelocity = 8, Acceleration = 16, AngularAcceleration = 32, All = 63
    }
}
