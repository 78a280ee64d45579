// Stand-in for ColorChangedEvent (HSV Color Picker): the picked color changed.
using UnityEngine;
using UnityEngine.Events;

namespace HSVPicker
{
    public class ColorChangedEvent : UnityEvent<Color> { }
}
