using UnitsNet.Units;

namespace Talneto.LanraTix.Platform.Core.UnitSystems
{
    /// <summary>
    /// The unit systems the user can choose: Field, Field/UTM (field units; map coordinates stay in
    /// metres), Metric and SI.
    /// </summary>
    public static class JewelUnitSystems
    {
        public static readonly IUnitSystem SI = new UnitSystem("SI", LengthUnit.Meter, AngleUnit.Radian, VolumeUnit.CubicMeter);
        public static readonly IUnitSystem Metric = new UnitSystem("Metric", LengthUnit.Meter, AngleUnit.Degree, VolumeUnit.CubicMeter);
        public static readonly IUnitSystem Field = new UnitSystem("Field", LengthUnit.Foot, AngleUnit.Degree, VolumeUnit.CubicFoot);
        public static readonly IUnitSystem FieldUTM = new UnitSystem("Field/UTM", LengthUnit.Foot, AngleUnit.Degree, VolumeUnit.CubicFoot);
    }
}
