using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.Probe.InfoProviders
{
    /// <summary>
    /// Is an object that can give probe info for a target.
    /// </summary>
    public interface IProbeTargetTarget
    {
        /// <summary>
        /// The target to ask a 'point query' for.
        /// </summary>
        public ITarget Target { get; }
    }
}
