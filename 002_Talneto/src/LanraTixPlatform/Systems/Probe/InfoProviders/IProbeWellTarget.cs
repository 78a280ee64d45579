using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.Probe.InfoProviders
{
    /// <summary>
    /// Is an object that can give probe info for a log.
    /// </summary>
    public interface IProbeWellTarget
    {
        /// <summary>
        /// The wellbore to ask a 'point query' for.
        /// </summary>
        public IWellBore WellBore { get; }
    }
}
