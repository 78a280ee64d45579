namespace Assets.Talneto.LanraTix.Platform.Core.Algorithms.Simplification
{
    /// <summary>
    /// A well location: east, north and true vertical depth.
    /// </summary>
    public class LocationInput
    {
        public LocationInput(double east, double north, double tvd)
        {
            East = east;
            North = north;
            Tvd = tvd;
        }

        public double East { get; set; }
        public double North { get; set; }
        public double Tvd { get; set; }
    }
}
