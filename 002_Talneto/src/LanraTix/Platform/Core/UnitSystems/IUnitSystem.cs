using System;
using UnitsNet;

namespace Talneto.LanraTix.Platform.Core.UnitSystems
{
    /// <summary>
    /// A unit system: the unit it shows each quantity in.
    /// </summary>
    public interface IUnitSystem
    {
        string Name { get; }

        Enum GetUnit(QuantityInfo quantityInfo);
    }
}
