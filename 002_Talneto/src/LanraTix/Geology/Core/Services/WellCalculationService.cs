using System.Linq;
using System.Text;
using Talneto.LanraTix.Platform.Core.Objects;
using UnityEngine;
using WellBore = Talneto.LanraTix.Geology.Core.Objects.WellBore;

namespace Talneto.LanraTix.Geology.Core.Services
{
    /// <summary>
    /// Depths are the station z values (down) of every wellbore in the project; 0 when there is
    /// none.
    /// </summary>
    public class WellCalculationService : IWellCalculationService
    {
        public double GetMinWellBoreDepth(IProject project)
        {
            var depths = project.FindItems<WellBore>().SelectMany(w => w.Stations).Select(s => (double)s.Location.z).ToList();
            return depths.Count == 0 ? 0 : depths.Min();
        }

        public double GetMaxWellBoreDepth(IProject project)
        {
            var depths = project.FindItems<WellBore>().SelectMany(w => w.Stations).Select(s => (double)s.Location.z).ToList();
            return depths.Count == 0 ? 0 : depths.Max();
        }

        /// <summary>
        /// Logs the station table (MD, inclination and azimuth in degrees, x, y, z).
        /// </summary>
        public void WriteResults(WellBore wellbore)
        {
            var text = new StringBuilder(wellbore.Name).AppendLine();
            foreach (var s in wellbore.Stations)
            {
                text.AppendLine($"{s.MD:F2}\t{s.Inclination * Mathf.Rad2Deg:F2}\t{s.Azimuth * Mathf.Rad2Deg:F2}\t{s.Location.x:F2}\t{s.Location.y:F2}\t{s.Location.z:F2}");
            }

            Debug.Log(text.ToString());
        }
    }
}
