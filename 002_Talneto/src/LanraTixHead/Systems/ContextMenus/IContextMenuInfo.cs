using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    /// <summary>
    /// Supplies the information items for a context menu and notifies when they change.
    /// </summary>
    public interface IContextMenuInfo
    {
        /// <summary>
        /// Try to get the information items to show in the context menu.
        /// </summary>
        /// <param name="informationItems">The information items.</param>
        /// <returns>Whether information items are available.</returns>
        public bool TryGetInformationItems(out List<IInformationItem> informationItems);

        /// <summary>
        /// Event that is called when the information items are updated.
        /// </summary>
        public event Action<List<IInformationItem>> InformationUpdated;
    }
}
