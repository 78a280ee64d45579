// Stand-in for UnityEngine.XR.Interaction.Toolkit.SelectEnterEvent (XR Interaction Toolkit).
using System;
using UnityEngine.Events;

namespace UnityEngine.XR.Interaction.Toolkit
{
    [Serializable] public sealed class SelectEnterEvent : UnityEvent<SelectEnterEventArgs> { }
}
