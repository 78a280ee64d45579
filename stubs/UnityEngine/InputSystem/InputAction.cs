// Stand-in for UnityEngine.InputSystem.InputAction (Unity Input System): an action with its phase, value and
// started/performed/canceled callbacks; no bindings resolve to devices here, so nothing triggers it.
using System;

namespace UnityEngine.InputSystem
{
    public sealed class InputAction
    {
        public struct CallbackContext
        {
            internal InputAction m_Action;
            internal InputControl m_Control;
            internal InputActionPhase m_Phase;
            internal object m_Value;

            public InputAction action => m_Action;
            public InputControl control => m_Control;
            public InputActionPhase phase => m_Phase;
            public bool started => m_Phase == InputActionPhase.Started;
            public bool performed => m_Phase == InputActionPhase.Performed;
            public bool canceled => m_Phase == InputActionPhase.Canceled;
            public double time { get; internal set; }
            public TValue ReadValue<TValue>() where TValue : struct => m_Value is TValue v ? v : default;
            public object ReadValueAsObject() => m_Value;
        }

        private object m_Value;

        public InputAction() { }
        public InputAction(string name = null, InputActionType type = default, string binding = null, string interactions = null, string processors = null, string expectedControlType = null)
        {
            this.name = name;
            this.type = type;
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;
        public bool triggered => false;

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable() { if (enabled) return; enabled = true; phase = InputActionPhase.Waiting; }
        public void Disable() { if (!enabled) return; enabled = false; phase = InputActionPhase.Disabled; m_Value = null; }

        public TValue ReadValue<TValue>() where TValue : struct => m_Value is TValue v ? v : default;
        public object ReadValueAsObject() => m_Value;
        public bool IsPressed() => phase == InputActionPhase.Started || phase == InputActionPhase.Performed;

        public override string ToString() => name ?? "<Unnamed>";
    }
}
