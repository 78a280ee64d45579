using System;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.MovementService;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Probe
{
    /// <summary>
    /// Holds the probe's enabled state and its pointer positions.
    /// </summary>
    public interface IProbeService
    {
        /// <summary>
        /// Event notifying when the probe is enabled or disabled
        /// </summary>
        public event Action<bool> OnProbeEnabled;
        
        /// <summary>
        /// Lets external objects know if the probe has been enabled
        /// </summary>
        public bool ProbeEnabled { get; set; }
        
        /// <summary>
        /// The position where the probe is located.
        /// </summary>
        public Vector3 PointerProbePosition { get; set; }
        /// <summary>
        /// The position of the start of the probe
        /// </summary>
        public Vector3 PointerStartPoint { get; set; }
        
        /// <summary>
        /// Gets the location the pointer as a world position with an offset.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTruePointerLocationWithOffset();
        
        /// <summary>
        /// Get the actual pointer location.
        /// </summary>
        /// <returns></returns>
        public Vector3 GetTruePointerLocation();
    }
}
