using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    /// <summary>
    /// Entry holding one float plus the name of the property template that tells the unit service
    /// how to format it.
    /// </summary>
    public class InformationItemUnitValue : InformationItem, IInformationItemUnitValue
    {
        public float Value { get; set; }

        public string PropertyTemplateName { get; set; }

        public override string GetValue()
        {
            return Value.ToString();
        }

        /// <summary>
        /// Virtual so the range entry can format two numbers; returns empty without a service, and
        /// GetInformationFormatted uses this method, not GetValue, for these entries.
        /// </summary>
        public virtual string GetDisplayString(IUnitSystemService unitSystemService)
        {
            if (unitSystemService == null)
            {
                return string.Empty;
            }

            return unitSystemService.ToDisplayString(Value, PropertyTemplateName, 1000);
        }
    }
}
