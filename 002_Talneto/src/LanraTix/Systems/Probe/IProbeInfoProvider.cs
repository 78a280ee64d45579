using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.MovementService;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Unity.Utils;
using NaughtyAttributes;
using UnityEngine;
using System.Threading;
using System;

using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Systems.Probe
{
    /// <summary>
    /// A probe info provider is an object that provides info about whatever it has, the goal of this object is to provide info to the ProbeService.
    /// </summary>
    public interface IProbeInfoProvider
    {
        /// <summary>
        /// The 'index' of the object in the list of probe providers, lowest first.
        /// </summary>
        public int ProbeInfoIndex { get; }
        /// <summary>
        /// When true, call ProvideProbeInfo_LongCalculation rather than the instant version.
        /// </summary>
        public bool RequiresLongCalculation { get; }
        
        /// <summary>
        /// Raised when the provider's info changes so the probe can refresh.
        /// </summary>
        public event Action InfoProviderUpdated;

        /// <summary>
        /// Get the probe info directly.
        /// </summary>
        /// <returns>Dictionary of info strings. By convention, 1 string should be a description which gets the key ""</returns>
        public Dictionary<string, string> ProvideProbeInfo_Instant();

        /// <summary>
        /// Gets the probe info through a callback; a provider without a long calculation gives its instant info.
        /// </summary>
        /// <param name="probeInfoCallback">The action that will be called when info becomes available.</param>
        /// <param name="cancellationToken">Make sure that the long calculation can be cancelled outside the method.</param>
        /// <returns></returns>
        public Dictionary<string,string> ProvideProbeInfo_LongCalculation(Action<Dictionary<string, string>> probeInfoCallback, CancellationToken cancellationToken)
            => ProvideProbeInfo_Instant();
    }
}
