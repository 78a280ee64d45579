/*
 * Base component that, in Awake, fetches the probe, unit-system and scaling services from
 * ServiceContainer into protected fields. Subclasses that override Awake must call the base so
 * these fields are set.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Probe
{
    public class ProbeInfoProvider : MonoBehaviour
    {
        protected IProbeService m_probeService;
        protected IUnitSystemService m_unitSystemService;
        protected IScalingService m_scalingService;

        protected virtual void Awake()
        {
            m_probeService = ServiceContainer.Instance.GetService<IProbeService>();
            m_unitSystemService = ServiceContainer.Instance.GetService<IUnitSystemService>();
            m_scalingService = ServiceContainer.Instance.GetService<IScalingService>();
        }
    }
}
