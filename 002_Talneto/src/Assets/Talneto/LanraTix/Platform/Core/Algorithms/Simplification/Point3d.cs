namespace Assets.Talneto.LanraTix.Platform.Core.Algorithms.Simplification
{
    /// <summary>
    /// A point of a polyline to simplify.
    /// </summary>
    public struct Point3d
    {
        public Point3d(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X { get; }
        public double Y { get; }
        public double Z { get; }
    }
}
