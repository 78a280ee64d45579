using UnityEngine;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    /// <summary>
    /// Restores the GeoRefImage from Petrel,
    /// With GeoReference and Image as the 2 main components
    /// </summary>
    public interface IGeoRefImage : IItem
    {
        /// <summary> Width of the image </summary>
        float Width { get; }

        /// <summary> Height of the image </summary>
        float Height { get; }

        /// <summary> Angle of inclination </summary>
        double Inclination { get; set; }

        /// <summary> Angle of orientation (relative to N) </summary>
        double Azimuth { get; set; }

        /// <summary>
        /// First Corner of the image
        /// </summary>
        Vector3 C0 { get; set; }

        /// <summary>
        /// Second Corner of the image
        /// </summary>
        Vector3 C1 { get; set; }

        /// <summary>
        /// Third Corner of the image
        /// </summary>
        Vector3 C2 { get; set; }

        /// <summary>
        /// Fourth Corner of the image
        /// </summary>
        Vector3 C3 { get; set; }

        /// <summary>
        /// Cached -retreived from Asset bundle.
        /// Save a copy in order to 'decode' back when  this changes
        /// Useful to convert UV -> XYZ and back.
        /// </summary>
        Texture2D Texture { get; set; }

        /// <summary>
        /// Reference to the 2 triangles in this plane
        /// </summary>
        Trimesh Trimesh { get; }
        /// <summary>
        /// Builds the two-triangle trimesh from C0 to C3, so call it again after changing a corner.
        /// </summary>
        void CreatePlaneFromCorners();

        /// <summary>
        /// Takes XYZ and converts it to UV.
        /// This is useful for Cropping.
        /// </summary>
        Vector2 GetUV(Vector3 v);
    }
}
