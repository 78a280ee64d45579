/*
 * Reports the probe pointer's world position as three display strings keyed Easting, Northing and
 * TVD-SS, each formatted as a distance by the unit system service. Only the instant path is
 * implemented.
 */
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Extensions;
using System;
using System.Collections.Generic;
using System.Threading;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Probe
{
    public class ProbeCoordinateProvider : ProbeInfoProvider, IProbeInfoProvider
    {
        public int ProbeInfoIndex => 2;

        public bool RequiresLongCalculation => false;

        public event Action InfoProviderUpdated;

        public Dictionary<string, string> ProvideProbeInfo_Instant()
        {
            // No scaling-service offset is added here, unlike the geo-target provider; the point
            // the probe service returns is formatted as is.
            var currentProbeWorldPoint = m_probeService.GetTruePointerLocationWithOffset();

            var x = m_unitSystemService.ToDisplayString(currentProbeWorldPoint.x, JewelPropertyTemplate.Distance.Name);
            var y = m_unitSystemService.ToDisplayString(currentProbeWorldPoint.y, JewelPropertyTemplate.Distance.Name);
            // The vertical value uses the Distance template, while the geo-target provider formats
            // TVD-SS with Depth.
            var z = m_unitSystemService.ToDisplayString(currentProbeWorldPoint.z, JewelPropertyTemplate.Distance.Name);

            var dict = new Dictionary<string, string>
            {
                ["Easting"] = x,
                ["Northing"] = y,
                ["TVD-SS"] = z
            };

            return dict;
        }

        /// <summary>
        /// Throws NotSupportedException; RequiresLongCalculation is false for this provider.
        /// </summary>
        public Dictionary<string, string> ProvideProbeInfo_LongCalculation(Action<Dictionary<string, string>> probeInfoCallback, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }
    }
}
