/*
 * Keeps the UI aura under the main camera on the horizontal plane. In PCIGLOO mode, each
 * LateUpdate snaps it to 1.8 below the camera. In other modes it moves only once the camera leaves
 * the movement radius, and then only by the overshoot, toward the camera at the service's height
 * offset. The right-hand primary button (outside flatscreen), the B key, the end of a teleport and
 * height-offset changes all snap it straight under the camera at that offset; only the button and
 * the key also raise UITranslatedInstant.
 */
using Talneto.LanraTix.Platform.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixHead.Systems.UIAura.Scripts.Services;
using Talneto.LanraTixPlatform.Systems.MenuPanels.Teleportation;
using System;
using UnityEngine;
using UnityEngine.XR;
using Zenject;

namespace Talneto.LanraTixHead.Systems.UIAura.Scripts
{
    public class UIAuraCameraFollower : MonoBehaviour
    {
        /// <summary>
        /// Set by the radius check inside TranslateAura; LateUpdate clears it as soon as
        /// TranslateAura returns.
        /// </summary>
        public bool UIPositionNeedsUpdate { get; private set; }

        /// <summary>
        /// Raised only for button and key snaps, not for teleport or height-offset snaps.
        /// </summary>
        public event Action UITranslatedInstant;

        private Transform m_cameraTransform;
        private IUIAuraService m_uiAuraService;
        private ApplicationType m_applicationType;
        private UIAuraSettings m_auraSettings;
        private ITeleportationService m_teleportationService;

        [Inject]
        public void Construct(ApplicationType applicationType ,UIAuraSettings auraSettings, IUIAuraService uiAuraService, ITeleportationService teleportationService) 
        {
            m_uiAuraService = uiAuraService;
            m_applicationType = applicationType;
            m_auraSettings = auraSettings;
            m_teleportationService = teleportationService;
        }

        private void Awake()
        {
            m_teleportationService.TeleportationEnded += OnTeleportationEnded;
            m_uiAuraService.UIAuraHeightOffsetChanged += OnUIAuraHeightOffsetChanged;
            // The main camera transform is cached once, so every later position calculation
            // follows this camera.
            m_cameraTransform = Camera.main.transform;
            if(m_applicationType == ApplicationType.FLATSCREEN)
            {
                // In flatscreen mode, only the height is set to the offset at start; x and z stay
                // where the object was placed.
                transform.position = new Vector3(transform.position.x, m_uiAuraService.Offset, transform.position.z);
            }
        }

        private void LateUpdate()
        {
            TranslateAura();
            UIPositionNeedsUpdate = false;

            InputDevice rightHandDevice = InputDevices.GetDeviceAtXRNode(XRNode.RightHand);
            // TryGetFeatureValue returns false when no right-hand device reports the button, and
            // the snap is then skipped. While the button is held, the aura snaps and the event
            // fires on every frame.
            if (m_applicationType != ApplicationType.FLATSCREEN && rightHandDevice.TryGetFeatureValue(CommonUsages.primaryButton, out bool primaryButtonPressed))
            {
                if (primaryButtonPressed) 
                {
                    TranslateAuraInstant();
                    UITranslatedInstant?.Invoke();
                }
            }

            // GetKeyDown is true only on the frame the key is pressed, and this check runs in
            // every application type.
            if (Input.GetKeyDown(KeyCode.B))
            {
                TranslateAuraInstant();
                UITranslatedInstant?.Invoke();
            }
        }

        private void OnDestroy()
        {
            m_teleportationService.TeleportationEnded -= OnTeleportationEnded;
            m_uiAuraService.UIAuraHeightOffsetChanged -= OnUIAuraHeightOffsetChanged;
        }

        private void OnUIAuraHeightOffsetChanged(float height)
        {
            // The height argument is ignored; TranslateAuraInstant reads the new height from the
            // service's Offset.
            TranslateAuraInstant();
        }
        
        private void TranslateAuraInstant()
        {
            transform.position = new Vector3(m_cameraTransform.position.x, m_uiAuraService.Offset, m_cameraTransform.position.z);
        }

        private void TranslateAura()
        {
            if (m_applicationType == ApplicationType.PCIGLOO)
            {
                // In igloo mode the aura is locked every frame to 1.8 below the camera, ignoring
                // both Offset and the movement radius.
                transform.position = new Vector3(m_cameraTransform.position.x, m_cameraTransform.position.y - 1.8f, m_cameraTransform.position.z);
            }
            else
            {
                // Follows the camera when the camera is outside the aura movement radius
                float auraMovementRadius = m_auraSettings.MovementRadius;
                float distance = Vector2.Distance(m_cameraTransform.HorizontalPosition(), transform.HorizontalPosition());

                // The assignment inside the condition stores the radius check result in
                // UIPositionNeedsUpdate as well as branching on it.
                if (UIPositionNeedsUpdate = distance > auraMovementRadius)
                {
                    // The step is the overshoot past the radius; for radius 1 and distance 1.5 it
                    // is 0.5. Because the step is only taken when distance exceeds the radius, it
                    // is always positive, and the clamp keeps it at least 0.001.
                    float distanceToTranslate = Mathf.Clamp(distance - auraMovementRadius, 0.001f, distance - auraMovementRadius);

                    MoveTowardsCamera(distanceToTranslate);
                }
            }
        }

        private void MoveTowardsCamera(float maxDistanceDelta)
        {
            // The target height is the service Offset, so MoveTowards spends part of its step
            // closing any height gap, which shortens the horizontal catch-up in that frame.
            Vector3 positionToFollow = new Vector3(m_cameraTransform.position.x, m_uiAuraService.Offset, m_cameraTransform.position.z);

            transform.position = Vector3.MoveTowards(transform.position, positionToFollow, maxDistanceDelta);
        }

        public void OnTeleportationEnded()
        {
            TranslateAuraInstant();
        }
    }
}
