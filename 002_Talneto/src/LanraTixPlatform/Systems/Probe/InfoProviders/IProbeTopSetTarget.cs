using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.Probe.InfoProviders
{
    /// <summary>
    /// Is an object that can give probe info for a top set.
    /// </summary>
    public interface IProbeTopSetTarget
    {
        /// <summary>
        /// The top set to ask a 'point query' for.
        /// </summary>
        public ITopSet TopSet { get; }
    }
}
