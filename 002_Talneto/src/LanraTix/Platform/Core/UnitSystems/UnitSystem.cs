using System;
using System.Collections.Generic;
using System.Linq;
using UnitsNet;

namespace Talneto.LanraTix.Platform.Core.UnitSystems
{
    /// <summary>
    /// A unit system given as one unit per quantity; quantities it does not list use their SI base unit.
    /// </summary>
    public class UnitSystem : IUnitSystem
    {
        private readonly Dictionary<Type, Enum> m_units;

        public UnitSystem(string name, params Enum[] units)
        {
            Name = name;
            m_units = units.ToDictionary(u => u.GetType());
        }

        public string Name { get; }

        public Enum GetUnit(QuantityInfo quantityInfo)
        {
            return m_units.TryGetValue(quantityInfo.UnitType, out var unit) ? unit : quantityInfo.BaseUnitInfo.Value;
        }
    }
}
