// Stand-in for UnityEngine.InputSystem.InputActionProperty (Unity Input System): an action given directly or by reference.
namespace UnityEngine.InputSystem
{
    public struct InputActionProperty
    {
        private readonly InputAction m_Action;
        private readonly InputActionReference m_Reference;

        public InputActionProperty(InputAction action) { m_Action = action; m_Reference = null; }
        public InputActionProperty(InputActionReference reference) { m_Action = null; m_Reference = reference; }
        public InputAction action => m_Reference != null ? m_Reference.action : m_Action;
        public InputActionReference reference => m_Reference;
    }
}
