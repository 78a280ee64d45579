namespace Talneto.LanraTixPlatform.Systems.Probe
{
    /// <summary>
    /// Marks a view model whose object the probe can be pointed at.
    /// </summary>
    public interface IProbeTarget
    {
    }
}
