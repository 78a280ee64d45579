/*
 * Sets up the UI aura. On Awake it subscribes to the aura service's connection and toggle
 * requests, to the cube width and length settings and to project opening. It then removes the UI
 * layer from the main camera and spawns child cameras that copy the main camera's clip planes and
 * field of view. Connection requests hand this instance to the menu's MonoConstructor, and UI
 * connections are first reparented under m_uiConnectionParent. The box collider's scale is rebuilt
 * from the two settings at start, on each change and when a project opens, and OnDestroy removes
 * every subscription Awake made.
 */
using Talneto.LanraTixHead.Systems.UIAura.Scripts.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Zenject;
using UnityEngine;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Extensions;

namespace Talneto.LanraTixHead.Systems.UIAura.Scripts
{
    /// <summary>
    /// 
    /// class script UIAura
    /// script add an the level of UI Aura
    /// 
    /// </summary>

    public class UIAura : MonoBehaviour
    {
        [SerializeField] private Camera m_cameraPrefab;
        [SerializeField] private Camera m_screenshotCameraPrefab;
        [SerializeField] private Transform m_uiConnectionParent;

        [SerializeField] private UIHandle m_uiHandleBar;

        [SerializeField] private BoxCollider m_boxCollider;
        public BoxCollider BoxCollider => m_boxCollider;
        /// <summary>
        /// These services are set by Construct, and Awake uses them immediately, so injection has
        /// to happen before Awake.
        /// </summary>
        private IDeviceSettingsService m_deviceSettingsService;
        private IUIAuraService m_auraService;
        private IProjectOpenAndCloseService m_projectOpenAndCloseService;
        [Inject]
        public void Construct(IUIAuraService auraService, IDeviceSettingsService deviceSettingsService, IProjectOpenAndCloseService projectOpenAndCloseService)
        {
            m_auraService = auraService;
            m_deviceSettingsService = deviceSettingsService;
            m_projectOpenAndCloseService = projectOpenAndCloseService;
        }

        private void Awake()
        {
            m_auraService.UIConnectionRequest += OnUIConnectionRequest;
            m_auraService.AuraConnectionRequest += OnAuraConnectionRequest;
            m_auraService.UIAuraToggleRequest += OnUIAuraToggleRequest;

            m_deviceSettingsService.Settings.UIAuraCubeLength.ValueChanged += OnCubeSizeChanged;
            m_deviceSettingsService.Settings.UIAuraCubeWidth.ValueChanged += OnCubeSizeChanged;
            m_projectOpenAndCloseService.OnProjectOpened += OnProjectOpened;

            InstatiateUICamera();

            // The argument is ignored; this call applies the current width and length once at
            // start.
            OnCubeSizeChanged(0);
        }

        private void OnDestroy()
        {
            m_auraService.UIConnectionRequest -= OnUIConnectionRequest;
            m_auraService.AuraConnectionRequest -= OnAuraConnectionRequest;
            m_auraService.UIAuraToggleRequest -= OnUIAuraToggleRequest;

            m_deviceSettingsService.Settings.UIAuraCubeLength.ValueChanged -= OnCubeSizeChanged;
            m_deviceSettingsService.Settings.UIAuraCubeWidth.ValueChanged -= OnCubeSizeChanged;
            m_projectOpenAndCloseService.OnProjectOpened -= OnProjectOpened;
        }

        /// <summary>
        /// Instantiates UI Camera
        /// </summary>
        private void InstatiateUICamera()
        {
            Camera mainCamera = Camera.main;
            // Clears the UI layer bit from the main camera's mask so the main camera stops drawing
            // that layer. For a layer index of 5, the mask is ANDed with ~(1 << 5), which is ~32.
            mainCamera.cullingMask &= ~(1 << LayerMask.NameToLayer("UI"));

            // Instantiate camera that renders UI
            SetupCamera(m_cameraPrefab, mainCamera);

            // Setup camera that renders Screenshots (disabled by default)
            Camera screenshotCamera = SetupCamera(m_screenshotCameraPrefab, mainCamera);
            // The screenshot camera stays parented under the main camera while disabled, so it is
            // already in place when it is enabled.
            screenshotCamera.enabled = false;
        }

        private Camera SetupCamera(Camera cameraToInstantiate, Camera mainCamera)
        {
            // Parenting to the main camera makes the clone follow it. Clip planes and field of
            // view are copied only at spawn, so later changes to the main camera are not carried
            // over.
            Camera uiCamera = Instantiate(cameraToInstantiate, mainCamera.transform);
            uiCamera.farClipPlane = mainCamera.farClipPlane;
            uiCamera.nearClipPlane = mainCamera.nearClipPlane;
            uiCamera.fieldOfView = mainCamera.fieldOfView;

            return uiCamera;
        }

        /// <summary>
        /// Event on Aura connection on UI
        /// </summary>
        private void OnAuraConnectionRequest(UIAuraMenuConnection connectingItem)
        {
            connectingItem.MonoConstructor(this);
        }

        /// <summary>
        /// Event on UI connection on Aura
        /// </summary>
        private void OnUIConnectionRequest(UIAuraMenuConnection connectingItem)
        {
            // Only UI connections are reparented; aura connections keep their current parent and
            // only receive this instance.
            connectingItem.transform.SetParent(m_uiConnectionParent);

            connectingItem.MonoConstructor(this);
        }

        /// <summary>
        /// Event on Aura toggle request
        /// </summary>
        private void OnUIAuraToggleRequest(bool toggle)
        {
            // Deactivating the object leaves the event subscriptions in place, because only
            // OnDestroy removes them, so a later toggle request can still reactivate it.
            gameObject.SetActive(toggle);
        }
        
        private void OnProjectOpened()
        {
            OnCubeSizeChanged(0);
        }

        private void OnCubeSizeChanged(float _)
        {
            // Height is fixed at 100, width maps to x and length maps to z; for example, width 4
            // and length 6 give a scale of (4, 100, 6).
            m_boxCollider.transform.localScale = new Vector3(m_deviceSettingsService.Settings.UIAuraCubeWidth.Value, 100, m_deviceSettingsService.Settings.UIAuraCubeLength.Value);
        }
    }
}
