using System.Linq;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Platform.Core.PropertyTemplates
{
    /// <summary>
    /// Maps the values of a discrete property to the index of their class in Classes, which is the
    /// colour index of a discrete colour set.
    /// </summary>
    public class DiscretePropertyColorsetMapper
    {
        /// <summary>
        /// The index of the class whose Value is the value (rounded), else of the class whose range holds it;
        /// -1 when no class matches.
        /// </summary>
        public int GetDiscretePropertyValueIndex(IProperty property, float value)
        {
            var classes = property.Classes;
            if (classes == null)
            {
                return -1;
            }

            var rounded = (int)System.Math.Round(value);
            var index = classes.FindIndex(c => c.Value == rounded);
            return index >= 0 ? index : classes.FindIndex(c => value >= c.Min && value <= c.Max);
        }

        public float[] GetIndexedDiscreteValues(IProperty property, float[] values)
        {
            return values.Select(v => (float)GetDiscretePropertyValueIndex(property, v)).ToArray();
        }
    }
}
