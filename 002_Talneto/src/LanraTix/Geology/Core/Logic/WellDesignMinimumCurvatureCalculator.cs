using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Services;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Logic
{
    /// <summary>
    /// From the first station, each target is reached by the circular arc that leaves tangent to
    /// the current direction, so the path is smooth and minimum curvature between the stations
    /// reproduces it. Angles in radians; x east, y north, z down.
    /// </summary>
    public static class WellDesignMinimumCurvatureCalculator
    {
        public static void Calculate(IWellDesign wellDesign)
        {
            var wellBore = wellDesign.WellBore;
            var first = wellBore.Stations[0];
            wellBore.Stations.Clear();
            wellBore.Stations.Add(first);

            var location = first.Location;
            var md = first.MD;
            var tangent = new Vector3((float)(Math.Sin(first.Inclination) * Math.Sin(first.Azimuth)),
                (float)(Math.Sin(first.Inclination) * Math.Cos(first.Azimuth)), (float)Math.Cos(first.Inclination));

            foreach (var target in wellDesign.Targets)
            {
                var chord = target.Location - location;
                var length = chord.magnitude;
                if (length < 1e-3f)
                {
                    continue;
                }

                var direction = chord / length;
                // The arc turns by twice the angle between the tangent and the chord; its end
                // tangent is the start tangent mirrored about the chord.
                var cos = Math.Max(-1.0, Math.Min(1.0, Vector3.Dot(tangent, direction)));
                var halfDogleg = Math.Acos(cos);
                var sin = Math.Sin(halfDogleg);
                md += sin < 1e-9 ? length : length * halfDogleg / sin;
                tangent = (2f * (float)cos * direction - tangent).normalized;

                var end = location + tangent;
                wellBore.Stations.Add(new Station(md, VectorCalculations.CalculateInclination(location, end), VectorCalculations.CalculateAzimuth(location, end))
                {
                    Location = target.Location
                });
                location = target.Location;
            }

            wellBore.TrajectoryAlgorithm = TRAJECTORY_ALGORITHM.MINCURVATURE;
            (wellBore as WellBore)?.CreateIntermediateStations();
        }
    }
}
