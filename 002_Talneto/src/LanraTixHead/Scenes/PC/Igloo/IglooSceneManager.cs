/*
 * Keeps an Igloo player and camera rig in step with device settings and the project lifecycle.
 * Awake registers for project load and close events, subscribes to scene and setting changes,
 * freezes the player and applies the current input and smoothing settings. OnDestroy removes those
 * same subscriptions. Loading the configured scene unfreezes the player and reapplies input, and
 * unloading it freezes the player again. Stereo state and eye distance go to the camera manager,
 * and eye distance is applied only while stereo is on. Player resets, project loads and project
 * closes all teleport the player to the origin.
 */
using Talneto.LanraTixPlatform.Systems.MenuPanels.SettingsPanel.Scripts;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using ICE;
using Igloo;
using Igloo.Common;
using NaughtyAttributes;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Talneto.LanraTixHead.Scenes.PC.Igloo
{
    public class IglooSceneManager : MonoBehaviour, IProjectLoadHandler, IProjectCloseHandler
    {
        /// <summary>
        /// Compared by name against each loaded or unloaded scene to decide whether the player is
        /// toggled.
        /// </summary>
        [SerializeField, Scene]
        private string m_sceneToLoadIgloo;
        [SerializeField]
        private PlayerManager m_playerManager;
        [SerializeField]
        private IglooCameraManager m_cameraManager;

        /// <summary>
        /// Set to the inverse of the freeze flag each time DisableIglooPlayer runs.
        /// </summary>
        private bool m_iglooActive;
        private IDeviceSettingsService m_deviceSettingsService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;
        private LanraTixInputSettings m_inputSettings;
        private ICEBridge m_bridge;

        public int ProjectLoadCallbackIndex => 0;


        [Inject]
        private void Construct(
            IDeviceSettingsService deviceSettingsService, 
            IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService, 
            LanraTixInputSettings inputSettings)
        {
            m_deviceSettingsService = deviceSettingsService;
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
            m_inputSettings = inputSettings;
        }

        private void Awake()
        {
            // Each registration and += here has a matching removal in OnDestroy, so a destroyed
            // manager stops receiving callbacks.
            m_projectLoadAndCloseEventsService.Register(this);

            SceneManager.sceneLoaded += OnSceneLoaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;

            m_deviceSettingsService.Settings.ControllerTypeSetting.ValueChanged += SetPlayerInput;
            m_deviceSettingsService.Settings.EyeDistance.ValueChanged += OnEyeDistanceChanged;
            m_deviceSettingsService.Settings.StereoMode.ValueChanged += OnStereoModeChanged;
            m_deviceSettingsService.Settings.PointerSmoothingEnabledSetting.ValueChanged += OnPointerSmoothingEnabledChanged;
            m_deviceSettingsService.Settings.PointerSmoothingSetting.ValueChanged += OnPointerSmoothingChanged;
            m_deviceSettingsService.Settings.StereoMode.SettingUpdated += OnStereoSettingUpdated;
            m_deviceSettingsService.Settings.EyeDistance.SettingUpdated += OnStereoSettingUpdated;

            m_deviceSettingsService.PlayerReset += OnIglooPlayerReset;

            // The player starts frozen with the crosshair hidden until the Igloo scene loads.
            DisableIglooPlayer(true);
            SetPlayerInput(m_deviceSettingsService.Settings.ControllerTypeSetting.Value);

            // Applies the stored smoothing settings once, so the player starts with them rather
            // than waiting for a change event.
            OnPointerSmoothingEnabledChanged(m_deviceSettingsService.Settings.PointerSmoothingEnabledSetting.Value);
            OnPointerSmoothingChanged(m_deviceSettingsService.Settings.PointerSmoothingSetting.Value);

            m_bridge = ICEBridge.Instance;

        }

        private void Start()
        {
            // Runs the first stereo update through the same delayed path that later setting
            // updates use.
            OnStereoSettingUpdated();
        }

        private void Update()
        {
            if (m_inputSettings.TryGetInfo(m_deviceSettingsService.Settings.ControllerTypeSetting.Value, out var inputTypeInfo))
            {
            }
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseEventsService.UnRegister(this);
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneUnloaded -= OnSceneUnloaded;

            m_deviceSettingsService.Settings.ControllerTypeSetting.ValueChanged -= SetPlayerInput;
            m_deviceSettingsService.Settings.EyeDistance.ValueChanged -= OnEyeDistanceChanged;
            m_deviceSettingsService.Settings.StereoMode.ValueChanged -= OnStereoModeChanged;
            m_deviceSettingsService.Settings.PointerSmoothingEnabledSetting.ValueChanged -= OnPointerSmoothingEnabledChanged;
            m_deviceSettingsService.Settings.PointerSmoothingSetting.ValueChanged -= OnPointerSmoothingChanged;
            m_deviceSettingsService.Settings.StereoMode.SettingUpdated -= OnStereoSettingUpdated;
            m_deviceSettingsService.Settings.EyeDistance.SettingUpdated -= OnStereoSettingUpdated;

            m_deviceSettingsService.PlayerReset -= OnIglooPlayerReset;
        }

        /// <summary>
        /// Both StereoMode and EyeDistance updates land here. After the delay it reads the current
        /// values of both settings rather than event arguments, so two updates in quick succession
        /// each apply the latest combined state.
        /// </summary>
        private async void OnStereoSettingUpdated()
        {
            //Small delay before applying unity stereo mode changes
            await Task.Delay(100);
            OnStereoModeChanged(m_deviceSettingsService.Settings.StereoMode.Value);
            OnEyeDistanceChanged(m_deviceSettingsService.Settings.EyeDistance.Value);
        }
        private void OnSceneLoaded(Scene arg0, LoadSceneMode arg1)
        {
            // Scenes other than the configured one are ignored.
            if (arg0.name == m_sceneToLoadIgloo)
            {
                DisableIglooPlayer(false);
                // Input is reapplied on load so the rotation source matches the controller setting
                // that is current at that moment.
                SetPlayerInput(m_deviceSettingsService.Settings.ControllerTypeSetting.Value);
            }
        }
        private void OnSceneUnloaded(Scene arg0)
        {
            if (arg0.name == m_sceneToLoadIgloo)
                DisableIglooPlayer(true);
        }
        /// <summary>
        /// Passing true freezes the player and force-hides the crosshair; passing false releases
        /// both and marks Igloo as active.
        /// </summary>
        private void DisableIglooPlayer(bool freezePlayer)
        {
            m_iglooActive = !freezePlayer;
            m_playerManager.PlayerFrozen = freezePlayer;
            m_playerManager.crosshair.ForceHide(freezePlayer);
        }

        private void SetPlayerInput(int input)
        {
            // When the input value has no entry in the input settings, the rotation input is left
            // as it was.
            if (m_inputSettings.TryGetInfo(input, out var inputTypeInfo))
            {
                // Mouse or the enum's default InputType selects mouse rotation, and any other type
                // selects controller rotation. For example, an entry whose Type was never set
                // counts as mouse.
                if(inputTypeInfo.Type == InputType.Mouse || inputTypeInfo.Type == default(InputType))
                    m_playerManager.rotationInput = PlayerManager.ROTATION_INPUT.MOUSE;
                else
                    m_playerManager.rotationInput = PlayerManager.ROTATION_INPUT.CONTROLLER;
            }
        }
        private void OnStereoModeChanged(bool state)
        {
            // Turning stereo on also pushes the current eye distance; turning it off leaves the
            // IPD untouched.
            m_cameraManager.SetStereoState(state);

            if (state)
                m_cameraManager.SetIPD(m_deviceSettingsService.Settings.EyeDistance.Value);
        }

        private void OnEyeDistanceChanged(float value)
        {
            // Eye distance changes made while stereo is off are not applied now;
            // OnStereoModeChanged picks them up when stereo turns on.
            if (m_deviceSettingsService.Settings.StereoMode.Value)
            {
                m_cameraManager.SetIPD(value);
            }
        }

        private void OnPointerSmoothingEnabledChanged(bool enabled)
        {
            // The flag argument is unused; the recompute below reads both smoothing settings
            // itself.
            OnPointerSmoothingChanged(m_deviceSettingsService.Settings.PointerSmoothingSetting.Value);
        }
        private void OnPointerSmoothingChanged(float value)
        {
            // The argument is ignored and the stored settings are read instead, so either handler
            // gives the same result. When smoothing is disabled, SmoothTime takes
            // m_iglooDisabledSmoothingValue, which is 10000.
            m_playerManager.SmoothTime = m_deviceSettingsService.Settings.PointerSmoothingEnabledSetting.Value ? m_deviceSettingsService.Settings.PointerSmoothingSetting.Value : m_iglooDisabledSmoothingValue;
        }

        private void OnIglooPlayerReset()
        {
            ResetPlayer();
        }

        public void OnProjectLoad()
        {
            ResetPlayer();
        }

        public void OnProjectClose()
        {
            ResetPlayer();
        }

        /// <summary>
        /// The Button attribute exposes this method in the inspector for manual resets.
        /// </summary>
        [Button]
        public void ResetPlayer()
        {
            // All three reset triggers, the device-settings reset, project load and project close,
            // send the player to the world origin.
            m_playerManager.Teleport(Vector3.zero);
        }

        /// <summary>
        /// The field initializer runs when the component is constructed, before Awake calls
        /// OnPointerSmoothingChanged, so the value is already set when smoothing starts out
        /// disabled.
        /// </summary>
        private float m_iglooDisabledSmoothingValue = 10000f; 


        public int ProjectCloseCallbackIndex => 0;
    }
}
