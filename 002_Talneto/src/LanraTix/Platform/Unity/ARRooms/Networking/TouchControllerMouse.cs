using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.Networking
{
    /// <summary>
    /// The mouse or touch pointer on flat screens.
    /// </summary>
    public static class TouchControllerMouse
    {
        /// <summary>True while the pointer is over UI, so the scene behind it ignores the input.</summary>
        public static bool IsOnUI => EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();

        public static Ray GetRayFromMousePosition()
        {
            var position = Mouse.current != null ? Mouse.current.position.ReadValue() : Vector2.zero;
            return Camera.main.ScreenPointToRay(position);
        }
    }
}
