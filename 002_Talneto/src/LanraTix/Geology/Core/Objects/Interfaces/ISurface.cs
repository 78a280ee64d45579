using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ISurface : IPropertyProvider
    {
        /// <summary>
        /// The triangle mesh part of the surface
        /// </summary>
        Trimesh Trimesh { get; }

        /// <summary>
        /// The polyline part of the surface
        /// </summary>
        PolylineSet PolylineSet { get; }

        /// <summary>
        /// Set of points of the surface
        /// </summary>
        PointSet PointSet { get; }

        /// <summary>
        /// Tells which part has the most content
        /// </summary>
        Representation Representation { get; }

        /// <summary>
        /// The type of surface
        /// </summary>
        GeologicalType SurfaceType { get; set; }

        /// <summary>
        /// Whether the surface can be edited, for example with AddVertex and AddTriangle.
        /// </summary>
        bool IsEditable { get; set; }
        /// <summary>
        /// Wrapper function to add vertex
        /// </summary>
        /// <returns>Id of the new vertex</returns>
        int AddVertex(double x, double y, double z);

        /// <summary>
        /// Wrapper function to add a new triangle
        /// </summary>
        void AddTriangle(int id1, int id2, int id3);

        /// <summary>
        /// Maps the surface onto the given project.
        /// </summary>
        void Map(IProject project);

        void UpdateCreateProperty();

        /// <summary>
        /// True when the surface has trimesh parts.
        /// </summary>
        bool HasTrimeshParts { get; }
    }
}
