/*
 * Returns the number of decimals used for a unit, looked up in a fixed table keyed by boxed unit
 * enum values, with 2 for anything not in the table.
 */
using System;
using System.Collections.Generic;
using UnitsNet;
using UnitsNet.Units;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// The number of decimals a value is shown with, per unit.
    /// </summary>
    public class JewelUnitSignificances
    {
        private const int DefaultSignificance = 2;

        /// <summary>
        /// Keys are boxed enums, and Enum equality compares the enum type as well as the value. A
        /// unit from another enum therefore never matches a key here, even when it has the same
        /// numeric value.
        /// </summary>
        private static readonly Dictionary<Enum, int> s_significances = new Dictionary<Enum, int>
        {
            { LengthUnit.Meter, 2 },
            { LengthUnit.Foot, 1 },
            { LengthUnit.Kilometer, 3 },
            { AngleUnit.Degree, 1 },
            { AngleUnit.Radian, 3 },
            { VolumeUnit.CubicMeter, 0 },
            { VolumeUnit.CubicFoot, 0 },
        };

        public int GetSignificance(QuantityInfo quantityInfo, Enum unit)
        {
            // A null unit, or any unit not in the table, gives DefaultSignificance. For example,
            // Foot gives 1, CubicMeter gives 0 and LengthUnit.Centimeter gives 2. The quantityInfo
            // argument plays no part in the result.
            return unit != null && s_significances.TryGetValue(unit, out var significance) ? significance : DefaultSignificance;
        }
    }
}
