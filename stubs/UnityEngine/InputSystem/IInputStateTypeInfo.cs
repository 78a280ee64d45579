// Stand-in for UnityEngine.InputSystem.LowLevel.IInputStateTypeInfo (Unity Input System): marks a device state struct.
namespace UnityEngine.InputSystem.LowLevel
{
    public interface IInputStateTypeInfo
    {
    }
}
