using UnitsNet;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// Describes a kind of property: its name, the physical quantity its values are in (SI base unit,
    /// null when unitless), its scale, default colour set and expected range.
    /// </summary>
    public interface IPropertyTemplate
    {
        string Name { get; }
        QuantityInfo Quantity { get; }
        PropertyType PropertyType { get; }
        PropertyScaleType ScaleType { get; }
        string ColorSetName { get; }
        float Min { get; }
        float Max { get; }
    }
}
