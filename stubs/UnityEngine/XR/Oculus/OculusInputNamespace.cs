// Stand-in for the Unity.XR.Oculus.Input namespace (Oculus XR Plugin): imported by the code, nothing in it is used.
namespace Unity.XR.Oculus.Input
{
    public class OculusTouchController : UnityEngine.InputSystem.InputDevice { }
}
