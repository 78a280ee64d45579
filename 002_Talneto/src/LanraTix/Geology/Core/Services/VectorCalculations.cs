using System;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Direction of the segment from one location to the next, with x east, y north and z depth
    /// (down). Angles are in radians; azimuth is clockwise from north in [0, 2π).
    /// </summary>
    public static class VectorCalculations
    {
        public static double CalculateAzimuth(Vector3 from, Vector3 to)
        {
            var azimuth = Math.Atan2(to.x - from.x, to.y - from.y);
            return azimuth < 0 ? azimuth + 2 * Math.PI : azimuth;
        }

        public static double CalculateInclination(Vector3 from, Vector3 to)
        {
            double dx = to.x - from.x, dy = to.y - from.y;
            return Math.Atan2(Math.Sqrt(dx * dx + dy * dy), to.z - from.z);
        }

        public static double CalculateLength(Vector3 from, Vector3 to)
        {
            double dx = to.x - from.x, dy = to.y - from.y, dz = to.z - from.z;
            return Math.Sqrt(dx * dx + dy * dy + dz * dz);
        }
    }
}
