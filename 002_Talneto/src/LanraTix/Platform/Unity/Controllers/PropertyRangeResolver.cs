using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Controllers
{
    /// <summary>
    /// Helper class to get size difference for a range.
    /// Properties are given values that modify the size of its range,
    /// but we don't want its normalized range to exist beyond [0, 1] when combined.
    /// This class is used to get the safe range difference for a normalized range.
    /// </summary>
    public static class PropertyRangeResolver
    {
        const int MinFigures = 3; //when formatting the range values to a string, have at least 3 figures - i.e. 1.23, 0.123, 12.345 ...etc


        /// <summary>
        /// Returns a range with normalized [0, 1] values.
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetRange(Vector2 normalized, Vector2 values)
        {
            // Worked example: values (10, 50) with normalized (0.25, 0.75) gives difference 40,
            // min 10+0.25*40 = 20 and max 50-0.25*40 = 40.
            var difference = values.y - values.x;
            var min = values.x + normalized.x * difference;
            // The max is measured back from values.y, so normalized.y of 1 keeps the full top of
            // the range.
            var max = values.y - (1 - normalized.y) * difference;
            return new Vector2(min, max);
        }

        /// <summary>
        /// Converts value range to a normalized one.
        /// Normalized can also mean "True Normalized Values" [0,1].
        /// Adjusted values for a control are not necessarily true normalized values.
        /// </summary>
        /// <returns></returns>
        public static Vector2 Normalize(Vector2 values, IProperty activeProp)
        {
            // On a logarithmic scale both the values and the display bounds go through Log10
            // first, so every input here must be above zero.
            if (activeProp.PropertyTemplate.ScaleType == PropertyScaleType.Logarithmic)
            {
                return Normalize(new Vector2((float)System.Math.Log10(values.x), (float)System.Math.Log10(values.y)),
                                 new Vector2((float)System.Math.Log10(activeProp.DisplayMin), (float)System.Math.Log10(activeProp.DisplayMax)));
            }

            return Normalize(values, new Vector2(activeProp.DisplayMin, activeProp.DisplayMax));
        }

        /// <summary>
        /// Converts value range to a normalized one.
        /// Normalized can also mean "True Normalized Values" [0,1].
        /// Adjusted values for a control are not necessarily true normalized values.
        /// </summary>
        /// <returns></returns>
        public static Vector2 Normalize(Vector2 values, Vector2 minMax)
        {
            var min = minMax.x;
            // If DisplayMin equals DisplayMax the difference is zero and the float division gives
            // infinity or NaN, not an exception.
            var difference = minMax.y - min;
            // Worked example: values (20, 40) in minMax (10, 50) gives (0.25, 0.75). Values
            // outside minMax give results outside [0, 1].
            var minVal = (values.x - min) / difference;
            var maxVal = (values.y - min) / difference;
            return new Vector2(minVal, maxVal);
        }

        /// <summary>
        /// Converts a normalized value to a nonnormalized value in a given range
        /// </summary>
        /// <param name="normalizedValue"></param>
        /// <param name="minMax"></param>
        /// <returns></returns>
        public static float DenormalizeValue(float normalizedValue, Vector2 minMax, float minValue = 0)
        {
            var min = minMax.x;
            var difference = minMax.y - min;

            //since our max value should always be larger than our min, the difference will always be a positive value.
            return (normalizedValue * difference) + min + minValue;
        }

        /// <summary>
        /// Converts a normalized value to a nonnormalized value in a given range
        /// </summary>
        /// <param name="normalizedValue"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        public static float DenormalizePropertyValue(float normalizedValue, IProperty property)
        {
            if (property.PropertyTemplate.ScaleType == PropertyScaleType.Logarithmic)
            {
                //log scale
                var logRange = new Vector2((float)System.Math.Log10(property.DisplayMin), (float)System.Math.Log10(property.DisplayMax));
                // This is the inverse of the logarithmic Normalize. Worked example: display
                // 1..1000 gives log range (0, 3), so normalized 0.5 maps to 10^1.5, about 31.6.
                return (float)System.Math.Pow(10, DenormalizeValue(normalizedValue, logRange));
            }
            else
            {
                //not log scale
                return DenormalizeValue(normalizedValue, new Vector2(property.DisplayMin, property.DisplayMax));
            }
        }

        /// <summary>
        /// Gets the safe range for values
        /// </summary>
        /// <returns></returns>
        public static Vector2 GetRange(Vector2 absoluteRange, IProperty prop, IUnitSystemService unitSystemService)
        {
            Vector2 scaledPropRange = absoluteRange;

            var name = prop.PropertyTemplate.Name;
            // Undefined templates, unknown template names and string properties keep the absolute
            // range without unit conversion.
            if (name == JewelPropertyTemplate.Undefined.Name) return scaledPropRange;

            var mapper = new JewelPropertyTemplateMapper();
            var propertyTemplate = mapper.FindPropertyTemplate(name);
            if (propertyTemplate == null) return scaledPropRange;

            //we shouldn't scale string property ranges
            if (propertyTemplate.PropertyType == PropertyType.String) return scaledPropRange;

            // Each end is converted to display units separately, through the service, by template
            // name.
            scaledPropRange[0] = (float)unitSystemService.ToDisplayValue(scaledPropRange[0], name);
            scaledPropRange[1] = (float)unitSystemService.ToDisplayValue(scaledPropRange[1], name);

            return scaledPropRange;
        }


        public static void GetRangeString(Vector2 absoluteRange, IProperty prop, IUnitSystemService unitSystemService, out string min, out string max)
        {
            // stats is read here but not used anywhere below.
            var stats = prop.Accessor.Statistics;

            var format = GetFormatString(prop);
            var scaledPropRange = absoluteRange;

            // These fixed-decimal strings are returned only when the early exits below apply.
            // Otherwise the unit service's display strings replace them.
            min = scaledPropRange.x.ToString(format);
            max = scaledPropRange.y.ToString(format);

            var name = prop.PropertyTemplate.Name;
            if (name == JewelPropertyTemplate.Undefined.Name) return;

            var mapper = new JewelPropertyTemplateMapper();
            var propertyTemplate = mapper.FindPropertyTemplate(name);
            if (propertyTemplate == null) return;

            //we shouldn't scale string property ranges
            if (propertyTemplate.PropertyType == PropertyType.String) return;

            min = unitSystemService.ToDisplayString(scaledPropRange.x, name);
            max = unitSystemService.ToDisplayString(scaledPropRange.y, name);
        }

        public static string DisplayValueToDisplayString(IUnitSystemService unitSystemService, IProperty property, float value)
        {
            return unitSystemService.ToDisplayString(value, property.PropertyTemplate.Name);
        }

        public static string GetFormatString(IProperty prop)
        {
            var absDiff = Mathf.Abs(prop.DisplayMax - prop.DisplayMin);
            // A negative log10 of the span grows with the number of decimals needed. Worked
            // example: a span of 0.05 gives 1.3, plus 3 gives 4.3, so "F4". A span of 1000 gives
            // -3, which gets no bonus and is clamped to "F1".
            var log10 = -1 * Mathf.Log10(absDiff);

            // Spans of 10 or less get the MinFigures extra decimals. Wider spans fall back to the
            // floor of 1.
            if (log10 >= -1) log10 += PropertyRangeResolver.MinFigures;
            // A zero span makes Log10 return -infinity, so log10 becomes +infinity and MinFigures
            // is used instead.
            var figures = float.IsInfinity(log10) ? PropertyRangeResolver.MinFigures : (int)Mathf.Max(1, log10);

            return $"F{figures}";
        }

    }
}
