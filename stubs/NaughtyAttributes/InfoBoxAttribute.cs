// Stand-in for NaughtyAttributes.InfoBoxAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = true)]
    public class InfoBoxAttribute : UnityEngine.PropertyAttribute
    {
        public InfoBoxAttribute(string text, EInfoBoxType type = EInfoBoxType.Normal) { }
    }
}
