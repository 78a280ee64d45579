using Talneto.LanraTix.Platform.Core.Objects;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface ITopSet : IItem
    {
        /// <summary>
        /// The list of tops in this set
        /// </summary>
        List<ITop> Tops { get; set; }

        /// <summary>
        /// Returns the top closest to inputLocation
        /// </summary>
        ITop GetNearestTop(Vector3 inputLocation);
    }
}
