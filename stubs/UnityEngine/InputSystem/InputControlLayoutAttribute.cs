// Stand-in for UnityEngine.InputSystem.Layouts.InputControlLayoutAttribute (Unity Input System): layout metadata only.
using System;

namespace UnityEngine.InputSystem.Layouts
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, Inherited = false)]
    public sealed class InputControlLayoutAttribute : Attribute
    {
        public string displayName { get; set; }
        public bool canRunInBackground { get; set; }
    }
}
