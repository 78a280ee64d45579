using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Algorithms.Spline
{
    /// <summary>
    /// A natural cubic spline through the added points, one cubic per axis and segment. CalcSpline must
    /// run after the last AddPoint; GetPoint(0) is the first point and GetPoint(1) the last.
    /// </summary>
    public class Spline3D : BasicSpline
    {
        private readonly List<Vector3> m_points = new List<Vector3>();
        private readonly List<Cubic> m_xCubics = new List<Cubic>();
        private readonly List<Cubic> m_yCubics = new List<Cubic>();
        private readonly List<Cubic> m_zCubics = new List<Cubic>();

        public void AddPoint(Vector3 point)
        {
            m_points.Add(point);
        }

        public void CalcSpline()
        {
            CalcNaturalCubic(m_points, DIRECTION.X, m_xCubics);
            CalcNaturalCubic(m_points, DIRECTION.Y, m_yCubics);
            CalcNaturalCubic(m_points, DIRECTION.Z, m_zCubics);
        }

        /// <summary>
        /// The point at position (0 to 1) along the segments, each segment taking an equal share.
        /// </summary>
        public Vector3 GetPoint(float position)
        {
            var segments = m_xCubics.Count;
            var scaled = Mathf.Clamp01(position) * segments;
            var index = Mathf.Min((int)scaled, segments - 1);
            var u = scaled - index;
            return new Vector3(m_xCubics[index].Eval(u), m_yCubics[index].Eval(u), m_zCubics[index].Eval(u));
        }
    }
}
