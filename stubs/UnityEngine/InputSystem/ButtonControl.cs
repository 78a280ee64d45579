// Stand-in for UnityEngine.InputSystem.Controls.ButtonControl (Unity Input System): a pressed or released button,
// remembering the frame of its last press and release.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        private bool m_Pressed;
        private int m_PressFrame = -1, m_ReleaseFrame = -1;

        public bool isPressed
        {
            get => m_Pressed;
            internal set
            {
                if (m_Pressed == value) return;
                m_Pressed = value;
                if (value) m_PressFrame = Time.frameCount; else m_ReleaseFrame = Time.frameCount;
            }
        }

        public bool wasPressedThisFrame => m_Pressed && m_PressFrame == Time.frameCount;
        public bool wasReleasedThisFrame => !m_Pressed && m_ReleaseFrame == Time.frameCount;
        public float ReadValue() => isPressed ? 1f : 0f;
    }
}
