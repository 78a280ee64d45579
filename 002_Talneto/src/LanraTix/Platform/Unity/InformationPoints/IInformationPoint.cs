using System.Collections.Generic;

using Talneto.LanraTix.Platform.Core.Objects;

using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.InformationPoints
{
    /// <summary>
    /// Represents a point in the subsurface data that moved to this location by the user.
    /// This point will act like a pin and hold information notes.
    /// </summary>
    public interface IInformationPoint : IItem
    {
        /// <summary>
        /// Represents the measured depth for this information point.
        /// </summary>
        float MD { get; set; }

        /// <summary>
        /// The name of the target. Examples: CMP-011, TAR-010, etc.
        /// </summary>
        string TargetName { get; set; }

        /// <summary>
        /// This will be the text the user places to describe this information point.
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// A general category will be stored here to let the user select from a predefined list.
        /// Examples: Water Table, Unstable.
        /// This will have the power to define custom graphics to represent this information point.
        /// </summary>
        string Category { get; set; }

        /// <summary>
        /// Read-only property, but the list itself can be changed. Add and remove attachments
        /// through it.
        /// </summary>
        IList<IContentAttachment> Files { get; }
    }
}
