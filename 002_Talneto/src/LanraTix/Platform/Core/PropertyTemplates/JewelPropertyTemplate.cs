/*
 * Defines a fixed set of named property templates as static instances. Each template bundles a
 * UnitsNet quantity (or none), a colour set name, a value type, a scale type and a Min/Max pair.
 * Defaults fill in everything a template does not state, and All lists every instance for callers
 * that enumerate them.
 */
using System.Collections.Generic;
using UnitsNet;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// The built-in property templates, known by name.
    /// </summary>
    public class JewelPropertyTemplate : IPropertyTemplate
    {
        /// <summary>
        /// Depth is the only template given DepthColorSet; every other template takes
        /// PropertyColorSet from the constructor's default.
        /// </summary>
        private const string DepthColorSet = "(JS) Depth";
        private const string PropertyColorSet = "(JS) Property";

        /// <summary>
        /// A null quantity marks a template without a UnitsNet quantity; Undefined, DLS,
        /// SeismicFloat and Permeability all have one.
        /// </summary>
        public static readonly IPropertyTemplate Undefined = new JewelPropertyTemplate("Undefined", null);
        public static readonly IPropertyTemplate Depth = new JewelPropertyTemplate("Depth", Length.Info, DepthColorSet);
        public static readonly IPropertyTemplate Distance = new JewelPropertyTemplate("Distance", Length.Info);
        public static readonly IPropertyTemplate Thickness = new JewelPropertyTemplate("Thickness", Length.Info);
        public static readonly IPropertyTemplate Diameter = new JewelPropertyTemplate("Diameter", Length.Info);
        public static readonly IPropertyTemplate Volume = new JewelPropertyTemplate("Volume", UnitsNet.Volume.Info);
        /// <summary>
        /// Only the angle templates set Max (360, 180 or 90). Every template keeps Min at 0, and
        /// all the others leave Max at 0 as well.
        /// </summary>
        public static readonly IPropertyTemplate Angle = new JewelPropertyTemplate("Angle", UnitsNet.Angle.Info, max: 360);
        public static readonly IPropertyTemplate Azimuth = new JewelPropertyTemplate("Azimuth", UnitsNet.Angle.Info, max: 360);
        public static readonly IPropertyTemplate DipAzimuth = new JewelPropertyTemplate("DipAzimuth", UnitsNet.Angle.Info, max: 360);
        public static readonly IPropertyTemplate Dip = new JewelPropertyTemplate("Dip", UnitsNet.Angle.Info, max: 90);
        public static readonly IPropertyTemplate Inclination = new JewelPropertyTemplate("Inclination", UnitsNet.Angle.Info, max: 180);
        // Dogleg severity, in degrees per 30 m; no quantity of its own, so it is shown as stored.
        public static readonly IPropertyTemplate DLS = new JewelPropertyTemplate("DLS", null);
        public static readonly IPropertyTemplate SeismicFloat = new JewelPropertyTemplate("SeismicFloat", null);
        /// <summary>
        /// Permeability is the only template with a logarithmic scale; all others take the Linear
        /// default.
        /// </summary>
        public static readonly IPropertyTemplate Permeability = new JewelPropertyTemplate("Permeability", null, scaleType: PropertyScaleType.Logarithmic);

        /// <summary>
        /// All is written out by hand in declaration order, so a new static template is not in this
        /// list until it is added here too.
        /// </summary>
        public static readonly IReadOnlyList<IPropertyTemplate> All = new[]
        {
            Undefined, Depth, Distance, Thickness, Diameter, Volume, Angle, Azimuth, DipAzimuth, Dip, Inclination, DLS,
            SeismicFloat, Permeability
        };

        /// <summary>
        /// Only name and quantity are required. For example, Distance gets PropertyColorSet, Float,
        /// Linear, Min 0 and Max 0 from the defaults.
        /// </summary>
        public JewelPropertyTemplate(string name, QuantityInfo quantity, string colorSetName = PropertyColorSet,
            PropertyType propertyType = PropertyType.Float, PropertyScaleType scaleType = PropertyScaleType.Linear,
            float min = 0, float max = 0)
        {
            Name = name;
            Quantity = quantity;
            ColorSetName = colorSetName;
            PropertyType = propertyType;
            ScaleType = scaleType;
            Min = min;
            Max = max;
        }

        public string Name { get; }
        public QuantityInfo Quantity { get; }
        public PropertyType PropertyType { get; }
        public PropertyScaleType ScaleType { get; }
        public string ColorSetName { get; }
        public float Min { get; }
        public float Max { get; }

        /// <summary>
        /// Returning Name lets lists and dropdowns show a template by its name.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
