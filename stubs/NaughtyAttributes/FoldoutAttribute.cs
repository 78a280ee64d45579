// Stand-in for NaughtyAttributes.FoldoutAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class FoldoutAttribute : Attribute
    {
        public FoldoutAttribute(string name) { }
    }
}
