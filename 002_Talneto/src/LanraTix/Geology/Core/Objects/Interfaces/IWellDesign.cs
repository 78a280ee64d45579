using System.Collections.Generic;
using UnityEngine;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Geology.Core.Services;

namespace Talneto.LanraTix.Geology.Core.Objects.Interfaces
{
    public interface IWellDesign : IItem
    {
        /// <summary>
        /// The parent wellbore
        /// </summary>
        IWellBore WellBore { get; set; }

        /// <summary>
        /// The list of targets
        /// </summary>
        List<ITarget> Targets { get; }

        /// <summary>
        /// Add a target
        /// </summary>
        void AddTarget(ITarget target);

        /// <summary>
        /// Insert a target
        /// </summary>
        void InsertTarget(ITarget target);

        /// <summary>
        /// Adds a range of targets
        /// </summary>
        void AddTargets(IEnumerable<ITarget> targets);

        /// <summary>
        /// Determines the index to insert a target based on its location
        /// </summary>
        int FindInsertIndex(Vector3 location);

        TRAJECTORY_ALGORITHM Algorithm { get; set; }
        /// <summary>
        /// Marks whether the design is a sidetrack.
        /// </summary>
        bool IsSideTrack { get; set; }
    }
}
