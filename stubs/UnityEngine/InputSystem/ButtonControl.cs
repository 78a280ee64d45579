// Stand-in for UnityEngine.InputSystem.Controls.ButtonControl (Unity Input System): a pressed or released button.
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl : InputControl
    {
        public bool isPressed { get; internal set; }
        public float ReadValue() => isPressed ? 1f : 0f;
    }
}
