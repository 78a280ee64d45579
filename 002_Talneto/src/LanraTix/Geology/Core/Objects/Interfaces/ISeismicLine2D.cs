using UnityEngine;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ISeismicLine2D : IItem
    {
        int I { get; set; }
        int J { get; set; }

        float ZMin { get; set; }
        float ZMax { get; set; }

        /// <summary>
        /// ZMin and ZMax give the vertical range over the points.
        /// </summary>
        Vector3[] Points { get; set; }
    }
}
