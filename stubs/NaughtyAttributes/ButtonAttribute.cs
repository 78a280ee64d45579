// Stand-in for NaughtyAttributes.ButtonAttribute (NaughtyAttributes): an inspector attribute, editor-only, no behaviour.
using System;

namespace NaughtyAttributes
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute(string text = null, EButtonEnableMode enabledMode = EButtonEnableMode.Always) { }
    }
}
