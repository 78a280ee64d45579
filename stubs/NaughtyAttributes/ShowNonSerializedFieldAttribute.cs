// Stand-in for NaughtyAttributes.ShowNonSerializedFieldAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class ShowNonSerializedFieldAttribute : Attribute
    {
    }
}
