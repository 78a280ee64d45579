// Stand-in for UnityEngine.InputSystem.InputDevice (Unity Input System): a device that state events update.
namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
        public string name { get; internal set; }
        public bool added { get; internal set; }

        internal virtual void ApplyState(object state) { }
    }
}
