/*
 * Rebuilds a design's wellbore path as its first station followed by one station at each target's
 * location, in target order. It then switches the wellbore to the XYZ trajectory algorithm and
 * recomputes the rest of its trajectory from those positions.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Services;

namespace Talneto.LanraTix.Geology.Core.Logic
{
    /// <summary>
    /// Straight segments from the first station through every target in order.
    /// </summary>
    public static class WellDesignXYZCalculator
    {
        public static void Calculate(IWellDesign wellDesign)
        {
            var wellBore = wellDesign.WellBore;
            // The wellbore must already hold at least one station; the first is kept as the start
            // and all others are replaced.
            var first = wellBore.Stations[0];
            wellBore.Stations.Clear();
            wellBore.Stations.Add(first);
            foreach (var target in wellDesign.Targets)
            {
                wellBore.Stations.Add(new Station(target.Location));
            }

            wellBore.TrajectoryAlgorithm = TRAJECTORY_ALGORITHM.XYZ;
            wellBore.CalculateMdIncAziFromXYZ();
        }
    }
}
