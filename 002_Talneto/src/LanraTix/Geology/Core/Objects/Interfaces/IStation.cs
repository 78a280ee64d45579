using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface IStation
    {
        /// <summary>
        /// Station location
        /// </summary>
        Vector3 Location { get; set; }

        /// <summary>
        /// Station MD (depth)
        /// </summary>
        double MD { get; set; }

        /// <summary>
        /// Station inclination (degrees)
        /// </summary>
        double Inclination { get; set; }

        /// <summary>
        /// Station azimuth (degrees)
        /// </summary>
        double Azimuth { get; set; }

        /// <summary>
        /// Station DLS (dog leg severity)
        /// </summary>
        double DLS { get; set; }

        /// <summary>
        /// Station interpolated property value
        /// </summary>
        double PropertyValue { get; set; }

        /// <summary>
        /// Checks for an equal station by MD, inclination and azimuth, or by location using the
        /// three coordinates.
        /// </summary>
        bool EqualStation(double md, double inc, double azi);
        bool EqualLocation(double x, double y, double z);
    }
}
