using System;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Core.UnitSystems;

namespace Talneto.LanraTix.Platform.Unity.Services.Interfaces
{
    /// <summary>
    /// Converts values between SI units and the active display unit system. The unit that applies
    /// is looked up by property template name.
    /// </summary>
    public interface IUnitSystemService
    {
        /// <summary> Returns the value of the given (SI) value according to the current unit system.
        /// </summary>
        /// <param name="value">The value in SI units</param>
        /// <param name="propertyTemplateName">The name of the property template (e.g. 'porosity'), this enables us to get the corresponding unit for this template since it can have different units for different unit systems.</param>
        /// <param name="maxDynamicSignificance">Maximum number(!!) of decimals points, useful to prevent e.g. exploding string length in tooltips.</param>
        /// <returns>Converted value adhering to unit system</returns>
        public string ToDisplayString(float value, string propertyTemplateName, int maxDynamicSignificance = 1000);

        /// <summary>
        /// Get display value for a given value and property template name.
        /// </summary>
        /// <param name="value">Value provided by the known name.</param>
        /// <param name="propertyTemplateName">Name of the value type.</param>
        /// <returns>The value expressed in the used unit system.</returns>
        public double ToDisplayValue(float value, string propertyTemplateName);

        /// <summary>
        /// Converts the given float to a string and adds the unit for the property (name). It uses the currently active (= default) unit system
        /// </summary>
        /// <param name="value">The value in SI units</param>
        /// <param name="propertyTemplateName">The name of the property template (e.g. 'porosity'), this enables us to get the corresponding unit for this template since it can have different units for different unit systems.</param>
        /// <returns>The value and the unit in SI units converted as string.</returns>
        public string ToSIString(float value, string propertyTemplateName);
        
        /// <summary>
        /// Get the SI value for a given value and property template name.
        /// </summary>
        /// <param name="value">Value provided by the known name.</param>
        /// <param name="propertyTemplateName">Name of the value type.</param>
        /// <param name="unitSystem">Unit system to which this property template should be context meaning to take over the mapping and scaling between the units.</param>
        /// <returns>The value expressed in SI units.</returns>
        public double ToSIValue(float value, string propertyTemplateName, IUnitSystem unitSystem = null);

        /// <summary>
        /// Returns the value of the given (SI) value according to the given unit system.
        /// </summary>
        /// <param name="unitSystem">The unit system (metric or imperial) to use for conversion.</param>
        /// <param name="value">The value in SI units</param>
        /// <param name="propertyTemplateName">The name of the property template (e.g. 'porosity'), this enables us to get the corresponding unit for this template since it can have different units for different unit systems.</param>
        /// <param name="significance">The number of decimal places to display.</param>
        /// <returns>Converted value adhering to unit system</returns>
        public string ToDisplayStringCustom(IUnitSystem unitSystem, float value, string propertyTemplateName,
            int significance);
        /// <summary>
        /// Returns the value of the given (SI) unit according to the given unit system.
        /// </summary>
        /// <param name="unitSystem">The unit system (metric or imperial) to use for conversion.</param>
        /// <param name="value">The value in SI units</param>
        /// <param name="propertyTemplateName">The name of the property template (e.g. 'porosity'), this enables us to get the corresponding unit for this template since it can have different units for different unit systems.</param>
        /// <returns>The value in the given unit system. </returns>
        public double ToDisplayValueCustom(IUnitSystem unitSystem, float value, string propertyTemplateName);
        
        /// <summary>
        /// The string corresponding with the current active UnitSystem. Use this to register event handlers and setting the UnitSystem.
        /// </summary>
        public string UnitSystemName { get; set; }
        
        /// <summary>
        /// Event handler for when the UnitSystem changes.
        /// </summary>
        public event EventHandler<UnitSystemEventArgs> UnitSystemChanged;
    }

}
