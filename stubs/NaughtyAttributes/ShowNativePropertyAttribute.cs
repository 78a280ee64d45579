// Stand-in for NaughtyAttributes.ShowNativePropertyAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ShowNativePropertyAttribute : Attribute
    {
    }
}
