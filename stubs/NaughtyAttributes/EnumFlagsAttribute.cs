// Stand-in for NaughtyAttributes.EnumFlagsAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class EnumFlagsAttribute : Attribute
    {
    }
}
