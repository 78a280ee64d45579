using System;
using System.Collections.Generic;

using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;

using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
	/// <summary>
	/// Converts between data space in meters and scaled Unity world space.
	/// </summary>
	public interface IScalingService : IService
	{
		/// <summary>
		/// Bounds of the data; the scale factors come from them.
		/// </summary>
		BoundingBox World { get; set; }

		void Set(Area area);
		void Set(BoundingBox box);

		/// <summary>
		/// Scales a meshes verticies
		/// </summary>
		/// <returns>A scaled copy of the mesh</returns>
		Mesh ScaleMesh(Mesh mesh);

		/// <summary>
		/// Scales the individual vertics of a mesh
		/// </summary>
		/// <returns>A scaled copy of the vertices, from the domain to scaled world</returns>
		Vector3[] ScaleVertices(IEnumerable<Vector3> vertices);

		/// <summary>
		/// Position of a data point in scaled data space.
		/// </summary>
		Vector3 GetLocation(Vector3 location);

		/// <summary>
		/// Positions an object in world space using dimesnions computed using the scale factor. It also inverts the z
		/// Use this instead of GetLocation when you don't rely on the dataspace and just need world space.
		/// </summary>
		/// <returns> A world space scaled position for an object in this scale.</returns>
		Vector3 GetLocationWorld(Vector3 location);

		/// <summary>
		///  This function calculates the mxScale factors for the given dimensions. This makes the geology units squarish.
		/// </summary>
		/// <param name="x">In meters</param>
		/// <param name="y">Meters</param>
		/// <param name="z">Meters</param>
		Vector3 GetDimension(double x, double y, double z);

		/// <summary>
		///  This does a linear transformation from a value from (pMin, pMax) inside the interval (xMin, xMax).
		/// </summary>
		double LT(double xMin, double xMax, double pMin, double pMax, double pValue, bool isLogarithmic);

		/// <summary>
		/// Per-axis factors from data meters to world units.
		/// </summary>
		float ScaleFactorX { get; set; }

		float ScaleFactorY { get; set; }

		float ScaleFactorZ { get; set; }

		Vector3 ProjectScale { get; }

		double GetScalingFactor();

		/// <summary>
		/// Inverse of ConvertToUnity.
		/// </summary>
		Vector3 ConvertToDomain(Vector3 position);

		Vector3 GetWorldOffset();
		Vector3 ConvertToUnity(Vector3 position);

		/// <summary>
		/// Raises ProjectScaleChanged with the new local scale.
		/// </summary>
		void SignalProjectCollectionScaleChanged(Vector3 localScale);

		double GetDistanceToOrigin(Vector3 location);

		/// <summary>
		/// Converts a local distance back to real-world meters.
		/// </summary>
		float GetRealWorldDistance(Vector3 localDistance);

		void PositionAndScale(GameObject gameObject);

		event Action<Vector3> ProjectScaleChanged;
	}
}
