namespace Assets.Talneto.LanraTix.Platform.Core.Algorithms.Simplification
{
    /// <summary>
    /// A survey station: measured depth, inclination and azimuth (radians) and its location.
    /// </summary>
    public class StationInput
    {
        public LocationInput LocationInput { get; set; }
        public double MD { get; set; }
        public double Inc { get; set; }
        public double Azi { get; set; }
    }
}
