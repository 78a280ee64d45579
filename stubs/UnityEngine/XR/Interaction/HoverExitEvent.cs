// Stand-in for UnityEngine.XR.Interaction.Toolkit.HoverExitEvent (XR Interaction Toolkit).
using System;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    [Serializable] public sealed class HoverExitEvent : UnityEvent<HoverExitEventArgs> { }
}
