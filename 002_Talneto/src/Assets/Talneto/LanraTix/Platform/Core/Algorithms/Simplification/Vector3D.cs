namespace Assets.Talneto.LanraTix.Platform.Core.Algorithms.Simplification
{
    /// <summary>
    /// A position or direction in double precision.
    /// </summary>
    public struct Vector3D
    {
        public double X;
        public double Y;
        public double Z;
    }
}
