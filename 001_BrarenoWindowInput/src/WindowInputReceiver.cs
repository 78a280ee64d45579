using System;
using UnityEngine.InputSystem;
using UnityEngine;

namespace Brareno.WindowInput
{
    /// <summary>
    /// Runtime host that turns an brareno-managed window's routed input into a virtual
    /// <see cref="Mouse"/> and <see cref="Keyboard"/>. Place on a single GameObject in the scene and set
    /// <see cref="serverUrl"/> to the distributed server brareno's host is connected to.
    /// </summary>
    [AddComponentMenu("Brareno/Window Input Receiver")]
    public sealed class WindowInputReceiver : MonoBehaviour
    {
        [Tooltip("Distributed server base URL (brareno's server), e.g. http://127.0.0.1:18090")]
        [SerializeField] private string serverUrl = "http://127.0.0.1:18090";

        [Tooltip("Window input stream index (brareno-window-input-<n>)")]
        [SerializeField] private int streamIndex;

        [Tooltip("Let routed input reach the app while it is unfocused -- which is the only time it " +
                 "arrives, since brareno has the cursor. Sets backgroundBehavior to IgnoreFocus, and in the " +
                 "editor also the game-view focus policy. Both are captured and restored on disable. Turn " +
                 "off only if you manage focus behaviour yourself; with it off, routed input stops the " +
                 "moment your app loses focus.")]
        [SerializeField] private bool configureBackgroundInput = true;

        // brareno's reconstruction pose is expressed in the client's OpenXR reference space. A client places
        // the whole tracking space in the world with a transform (the camera-floor-offset object in the XR
        // Origin), so the same rig transform must be applied to a reconstruction ray to land it where the ray
        // does in-world. Leave unset for a flat client with no XR Origin, which is then treated as identity.
        [Tooltip("Your XR Origin's camera-floor-offset object. brareno's reconstruction pose arrives in the " +
                 "client's OpenXR reference space, and this transform places it into world, so the routed " +
                 "ray is correct for any rig rather than only an identity-placed one. Leave unset for a flat " +
                 "client with no XR Origin.")]
        [SerializeField] private Transform trackingSpace;

        [Tooltip("Used only when brareno supplies no client-space reconstruction, e.g. a flat or mono " +
                 "client: the routed (u,v) is then unprojected through this camera's viewport. Defaults to " +
                 "Camera.main.")]
        [SerializeField] private Camera fallbackCamera;

        private WindowInputStreamSubscriber _subscriber;
        private WindowInputDeviceInjector _injector;

        private bool _inputSettingsCaptured;
        private InputSettings.BackgroundBehavior _previousBackgroundBehavior;

        /// <summary>True once the WebSocket worker is connected and draining frames.</summary>
        public bool IsConnected => _subscriber != null && _subscriber.IsConnected;

        /// <summary>The worker's last connect/IO failure, durable across automatic retries. Empty when healthy.</summary>
        public string LastError => _subscriber?.LastError ?? "";

        /// <summary>The virtual pointing device, or null while the receiver is disabled.</summary>
        public Mouse RoutedMouse => _injector?.Mouse;

        /// <summary>The virtual keyboard (see <see cref="RoutedMouse"/>).</summary>
        public Keyboard RoutedKeyboard => _injector?.Keyboard;

        /// <summary>Newest routed pointer event, or null before the first one.</summary>
        public WindowInputPointer? LastPointer => _injector?.LastPointer;

        /// <summary>
        /// Newest client-space reconstruction, or null before the first frame carrying one. This is the
        /// brareno-computed alternative to casting a ray through <see cref="RoutedMouse"/>'s position.
        /// </summary>
        public WindowInputReconstruction LastReconstruction => _injector?.LastReconstruction;

        /// <summary>
        /// The ray for the newest routed pointer event, or false when there is nothing to aim with.
        /// Uses brareno's client-space reconstruction when the forwarder supplies it; otherwise unprojects
        /// the routed (u,v) through <see cref="fallbackCamera"/>/Camera.main. Feed it to a ray/UI-hover consumer.
        /// </summary>
        public bool TryGetRoutedRay(out Vector3 origin, out Vector3 direction)
        {
            // Without a live link the last pointer and reconstruction may be stale, so no ray is
            // built; forward is returned only so the out parameters are always assigned.
            if (!IsConnected)
            {
                origin = Vector3.zero;
                direction = Vector3.forward;
                return false;
            }

            // An unset fallbackCamera falls back to Camera.main on every call, so a camera tagged
            // main later is still picked up.
            return WindowInputRay.TryBuildRoutedRay(
                LastPointer,
                LastReconstruction,
                fallbackCamera != null ? fallbackCamera : Camera.main,
                trackingSpace,
                out origin,
                out direction);
        }

        void OnEnable()
        {
            if (configureBackgroundInput)
            {
                // The prior value is captured before overwriting so OnDisable can restore it; the
                // flag records that a capture happened even if configureBackgroundInput is toggled
                // while enabled.
                _previousBackgroundBehavior = InputSystem.settings.backgroundBehavior;
                InputSystem.settings.backgroundBehavior = InputSettings.BackgroundBehavior.IgnoreFocus;
                _inputSettingsCaptured = true;
            }

            // The injector exists before the subscriber starts, so Update never sees a queued
            // frame without a device to apply it to.
            _injector = new WindowInputDeviceInjector();
            _subscriber = new WindowInputStreamSubscriber(new Uri(serverUrl), WindowInputContract.StreamNameForIndex(streamIndex));
            _subscriber.Start();
        }

        /// <summary>
        /// Device-state changes must run on the main thread, so frames are drained here, oldest
        /// first, and all frames queued since the last Update are applied in one call.
        /// </summary>
        void Update()
        {
            // Drain on the main thread: device-state changes must execute here.
            while (_subscriber.TryDequeue(out var frame))
                _injector.Apply(frame);
        }

        /// <summary>
        /// The subscriber is disposed before the injector so no frame can be dequeued against a
        /// disposed device; the fields are nulled so the public properties report a disabled state.
        /// </summary>
        void OnDisable()
        {
            _subscriber?.Dispose();
            _subscriber = null;
            _injector?.Dispose();
            _injector = null;

            // Settings are restored only when this component changed them, leaving a user-managed
            // backgroundBehavior untouched.
            if (_inputSettingsCaptured)
            {
                _inputSettingsCaptured = false;
                InputSystem.settings.backgroundBehavior = _previousBackgroundBehavior;
            }
        }
    }
}
