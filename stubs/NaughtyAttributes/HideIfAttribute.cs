// Stand-in for NaughtyAttributes.HideIfAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method | AttributeTargets.Property)]
    public class HideIfAttribute : Attribute
    {
        public HideIfAttribute(string condition) { }
    }
}
