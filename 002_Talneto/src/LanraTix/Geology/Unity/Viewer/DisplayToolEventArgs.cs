/*
 * Carries the previous and the newly selected DisplayTool for a change notification; both are
 * fixed at construction and read-only.
 */
using System;

namespace Talneto.LanraTix.Geology.Unity.Services.Interfaces
{
    public class DisplayToolEventArgs : EventArgs
    {
        public DisplayToolEventArgs(DisplayTool previousDisplayTool, DisplayTool displayTool)
        {
            PreviousDisplayTool = previousDisplayTool;
            DisplayTool = displayTool;
        }
        public DisplayTool PreviousDisplayTool { get; }
        public DisplayTool DisplayTool { get; }
    }
}
