// Stand-in for NaughtyAttributes.ExpandableAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ExpandableAttribute : Attribute
    {
    }
}
