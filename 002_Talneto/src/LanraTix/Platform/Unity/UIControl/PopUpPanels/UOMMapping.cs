namespace Talneto.LanraTix.Platform.Unity.UIControl.PopUpPanels
{
    /// <summary>
    /// The most decimals shown for a unit of measure in the pop-up panels.
    /// </summary>
    public static class UOMMapping
    {
        public enum Index
        {
            Length = 2
        }
    }
}
