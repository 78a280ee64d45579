using System;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// Used to store multiple axis lock booleans in one variable, because (X & Y) == XY we can check if multiple axis are locked in in the required order.
    /// </summary>
    [Flags]
    public enum AxisFlags
    {
        /// <summary>
        /// Combinable axis locks, for example X | Z gives the value 5.
        /// </summary>
        None = 0,
        X = 1 << 0,
        Y = 1 << 1,
        Z = 1 << 2
    }
}
