// Stand-in for HSVPicker.ColorPicker (HSV Color Picker): holds the current color and reports changes.
using UnityEngine;

namespace HSVPicker
{
    public class ColorPicker : MonoBehaviour
    {
        private Color m_color = Color.red;

        public ColorChangedEvent onValueChanged = new ColorChangedEvent();

        public Color CurrentColor
        {
            get => m_color;
            set
            {
                if (m_color == value) return;
                m_color = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
