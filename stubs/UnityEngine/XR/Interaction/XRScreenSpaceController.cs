// Stand-in for UnityEngine.XR.Interaction.Toolkit.XRScreenSpaceController (XR Interaction Toolkit): each frame it
// turns its transform (a ray interactor's) from the camera through the screen press position its action reads.
using UnityEngine.InputSystem;

namespace UnityEngine.XR.Interaction.Toolkit
{
    public class XRScreenSpaceController : MonoBehaviour
    {
        public Camera controllerCamera { get; set; }
        public InputActionProperty dragCurrentPositionAction { get; set; }

        protected void Update()
        {
            var action = dragCurrentPositionAction.action;
            if (controllerCamera == null || action == null || !action.IsPressed()) return;
            var screen = action.ReadValue<Vector2>();
            var point = controllerCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, controllerCamera.nearClipPlane));
            transform.SetPositionAndRotation(point, Quaternion.LookRotation(point - controllerCamera.transform.position));
        }
    }
}
