using System;

namespace Talneto.LanraTix.Systems.Tooltip
{
    /// <summary>
    /// Keeps the state of the tooltip on the pointer and tells the pointer's visuals to show or hide it.
    /// </summary>
    public class TooltipService : ITooltipService
    {
        public bool IsTooltipOnPointerShowing { get; private set; }

        public event Action<string> OnShowTooltipOnPointer;
        public event Action OnHideTooltipOnPointer;

        public void ShowTooltipOnPointer(string text)
        {
            IsTooltipOnPointerShowing = true;
            OnShowTooltipOnPointer?.Invoke(text);
        }

        public void HideTooltipOnPointer()
        {
            if (!IsTooltipOnPointerShowing) return;
            IsTooltipOnPointerShowing = false;
            OnHideTooltipOnPointer?.Invoke();
        }
    }
}
