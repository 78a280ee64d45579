// Stand-in for UnityEngine.XR.Interaction.Toolkit.SelectExitEvent (XR Interaction Toolkit).
using System;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    [Serializable] public sealed class SelectExitEvent : UnityEvent<SelectExitEventArgs> { }
}
