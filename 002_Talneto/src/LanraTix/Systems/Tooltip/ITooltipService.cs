using System;

namespace Talneto.LanraTix.Systems.Tooltip
{
    /// <summary>
    /// Shows and hides a text tooltip that is attached to the pointer.
    /// </summary>
    public interface ITooltipService
    {
        /// <summary>
        /// Check whether the tooltip is visible directly attached to the pointer, or in a tooltip panel
        /// </summary>
        public bool IsTooltipOnPointerShowing { get; }
        
        /// <summary>
        /// Display a tooltip on the pointer, until the user hovers over some other object (however long that takes)
        /// </summary>
        /// <param name="text">Text to display</param>
        public void ShowTooltipOnPointer(string text);

        /// <summary>
        /// Hide a tooltip that is displayed on the pointer.
        /// </summary>
        public void HideTooltipOnPointer();
        
        /// <summary>
        /// Event that is called when a tooltip is shown on the pointer
        /// </summary>
        public event Action<string> OnShowTooltipOnPointer;

        /// <summary>
        /// Event that is called when a tooltip on the pointer is hidden
        /// </summary>
        public event Action OnHideTooltipOnPointer;
    }
}
