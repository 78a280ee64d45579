using System;
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    /// <summary>
    /// Opens context menus for selectables.
    /// </summary>
    public interface IContextMenuHeadService
    {
        /// <summary>
        /// Open a context menu of the given type for a selectable.
        /// </summary>
        /// <param name="selectable">The selectable to open the menu for.</param>
        /// <param name="contextMenuType">The type of context menu.</param>
        /// <param name="callback">Called with the opened context menu.</param>
        public void OpenMenu(Selectable selectable, ContextMenuType contextMenuType, Action<ContextMenuBase> callback);
    }
}
