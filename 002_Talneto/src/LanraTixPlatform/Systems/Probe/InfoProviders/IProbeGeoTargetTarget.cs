using Talneto.LanraTix.Geology.Core.Objects.Interfaces;

namespace Talneto.LanraTixPlatform.Systems.Probe.InfoProviders
{
    
    /// <summary>
    /// Is a object that gives probe info about a geo target
    /// </summary>
    public interface IProbeGeoTargetTarget
    {
        /// <summary>
        /// the geotarget we are doing a 'point query' for
        /// </summary>
        public IGeoTarget GeoTarget { get; }
    }
}
