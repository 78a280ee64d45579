// Stand-in for UnityEngine.XR.Interaction.Toolkit.HoverEnterEvent (XR Interaction Toolkit).
using System;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    [Serializable] public sealed class HoverEnterEvent : UnityEvent<HoverEnterEventArgs> { }
}
