// Stand-in for UnityEngine.InputSystem.InputActionType (Unity Input System).
namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }
}
