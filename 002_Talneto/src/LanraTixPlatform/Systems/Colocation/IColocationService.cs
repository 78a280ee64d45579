using System;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Colocation
{
    /// <summary>
    /// Manages a colocation session: hosting, joining, session ids and drift alignment.
    /// </summary>
    public interface IColocationService
    {
        /// <summary>
        /// Gets or sets whether colocation is active or not.
        /// </summary>
        bool IsColocationActive { get; set; }

        /// <summary>
        /// Gets or sets the Guid of the current colocation session.
        /// </summary>
        Guid ColocationSessionID { get; set; }

		/// <summary>
		/// Gets or sets the Guid of one or more current created spatial anchors.
		/// </summary>
		Guid SavedSpatialAnchorID { get; set; }


		/// <summary>
		/// Occurs when <see cref="IsColocationActive" /> is changed.
		/// </summary>
		event Action<bool> ColocationActiveChanged;


        /// <summary>
        /// Occurs when a this device starts hosting a colocated experience.
        /// </summary>
        event Action ColocationHostRequested;

        /// <summary>
        /// Occurs when a this device starts joining a colocated experience.
        /// </summary>
        event Action ColocationJoinRequested;



        /// <summary>
        /// Occurs when the origin of the colocation space changes.
        /// </summary>
        event Action ColocationBoundaryChanged;

        /// <summary>
        /// Occurs before <see cref="IsColocationActive" /> is changed.
        /// </summary>
        event Action<bool> BeforeColocationActiveChanged;

        /// <summary>
        /// Occurs after <see cref="IsColocationActive" /> is changed.
        /// </summary>
        event Action<bool> AfterColocationActiveChanged;


        /// <summary>
        /// Occurs when the colocation space is moved to compensate for drift.
        /// </summary>
        event Action<AlignmentInfo> ColocationAlignmentUpdated;

        /// <summary>
        /// Occurs when <see cref="ColocationSessionID" /> is changed.
        /// </summary>
        event Action<Guid> ColocationSessionIDChanged;


        /// <summary>
        /// Notifies when the alignment of a colocation space changes. Used internally.
        /// </summary>
        /// <param name="newPos">The new position.</param>
        /// <param name="newRot">The new rotation.</param>
        void NotifyAlignmentChanged(Vector3 newPos, Quaternion newRot);


        /// <summary>
        /// Starts hosting a new colocated experience.
        /// </summary>
        void StartHosting();

        /// <summary>
        /// Starts looking for a host of a new colocated experience.
        /// </summary>
        void StartJoining();
    }
}
