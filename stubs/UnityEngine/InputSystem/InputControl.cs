// Stand-in for UnityEngine.InputSystem.InputControl (Unity Input System): a control of a device.
namespace UnityEngine.InputSystem
{
    public abstract class InputControl
    {
        public string name { get; internal set; }
        public string path => device != null ? $"/{device.name}/{name}" : name;
        public InputDevice device { get; internal set; }
        public override string ToString() => path;
    }
}
