using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Platform.Unity.Services;
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

namespace Talneto.LanraTixPlatform.Systems.ObjectManipulation
{
    /// <summary>
    /// An interactor that can be used the same way for VR hands and the PC pointer.
    /// </summary>
    public interface ILanraTixInteractor
    {
        /// <summary>
        /// Get whether the interactor is attached to a left or right hand.
        /// </summary>
        public LanraTixHandedness LanraTixHandedness { get; }

        /// <summary>
        /// Gets whether the interactor is currently grabbing. Generally used for PC interactor.
        /// </summary>
        public bool IsGrabbing { get; }
        
        /// <summary>
        /// Get the boolean that lets us know if the ray is over a UI (also other canvase are included that are not the UI)
        /// </summary>
        public bool IsOverUI { get; }
        
        /// <summary>
        /// Get the GameObject we are targeting, this already checks for snap to LanraTixTransformer settings.
        /// </summary>
        /// <param name="targetGameObject"></param>
        /// <returns></returns>
        public bool TryGetTargetGameObject(out GameObject targetGameObject);

        /// <summary>
        /// Get the pointer position on the GameObject, only works if pointer is on an object with an interaction.
        /// </summary>
        /// <param name="pointerPosition"></param>
        /// <returns>Whether the pointerPosition could be found, this fails if it is not hovering over en object, probably because it is hovering over the UI</returns>
        public bool TryGetPointerPositionOnObject(out Vector3 pointerPosition);

        /// <summary>
        /// Get the position and normal direction of the raycast hit.
        /// </summary>
        /// <param name="pointerPosition"></param>
        /// <param name="pointerNormal"></param>
        /// <returns>Whether the calculation was successful</returns>
        public bool TryGetPointerPositionAndNormalOnObject(out Vector3 pointerPosition, out Vector3 pointerNormal);

        /// <summary>
        /// Get the raycasthit of the object.
        /// </summary>
        /// <param name="raycastHit"> The raycast hit, if the calculation succeeded the value will be calculated, otherwise the value will be set to null</param>
        /// <returns>Whether the calculation was successful</returns>
        public bool TryGetRaycastHit(out RaycastHit raycastHit);

        /// <summary>
        /// Position of the controller/MainCamera
        /// </summary>
        public Vector3 GlobalPosition { get; }
        /// <summary>
        /// Rotation of the controller/MainCamera
        /// </summary>
        public Quaternion GlobalRotation { get; }

        /// <summary>
        /// The direction of the ray from the interactor.
        /// </summary>
        public Vector3 GetDirection();

        /// <summary>
        /// The world origin of the ray.
        /// </summary>
        public Vector3 GetRaycastOrigin();
    }
}
