using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// Unit entry holding a minimum in Value and a maximum in ValueMax, shown as a range with both
    /// ends formatted alike.
    /// </summary>
    public class InformationItemUnitRangeValue : InformationItemUnitValue
    {
        public float ValueMax { get; set; }

        public override string GetValue()
        {
            return Value.ToString() + " - " + ValueMax.ToString();
        }

        /// <summary>
        /// Both ends use the same template and arguments, joined by " - "; without a service
        /// nothing is shown, as with the single-value entry.
        /// </summary>
        public override string GetDisplayString(IUnitSystemService unitSystemService)
        {
            if (unitSystemService == null)
            {
                return string.Empty;
            }

            return unitSystemService.ToDisplayString(Value, PropertyTemplateName, 1000) + " - " + unitSystemService.ToDisplayString(ValueMax, PropertyTemplateName, 1000);
        }
    }
}
