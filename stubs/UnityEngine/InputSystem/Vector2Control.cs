// Stand-in for UnityEngine.InputSystem.Controls.Vector2Control (Unity Input System): a 2D value.
namespace UnityEngine.InputSystem.Controls
{
    public class Vector2Control : InputControl
    {
        internal Vector2 m_Value;
        public Vector2 ReadValue() => m_Value;
    }
}
