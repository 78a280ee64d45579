// Stand-in for UnityEngine.XR.ARSubsystems.TrackableType (AR Foundation): what a raycast may hit.
using System;

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum TrackableType
    {
        None = 0, PlaneWithinPolygon = 1, PlaneWithinBounds = 2, PlaneWithinInfinity = 4, PlaneEstimated = 8, Planes = 15,
        FeaturePoint = 16, Image = 32, Face = 64, Depth = 128, Envrionment = 256, All = 511
    }
}
