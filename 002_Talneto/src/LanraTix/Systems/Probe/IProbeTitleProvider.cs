namespace Talneto.LanraTix.Systems.Probe
{
    /// <summary>
    /// Supplies a custom title for the probe results.
    /// </summary>
    public interface IProbeTitleProvider
    {
        /// <summary>
        /// The title to be displayed in the probe results.
        /// </summary>
        /// <returns></returns>
        public string ProvideProbeTitle();
    }
}
