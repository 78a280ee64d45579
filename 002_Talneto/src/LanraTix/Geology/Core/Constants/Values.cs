namespace Talneto.LanraTix.Geology.Core.Constants
{
    /// <summary>
    /// Markers for undefined samples; NaN counts as undefined too.
    /// </summary>
    public static class Values
    {
        public const float UndefinedFloat = -999.25f;
        public const double UndefinedDouble = -999.25;
        public const int UndefinedInt = -999;

        public static bool IsUndefined(double value)
        {
            return double.IsNaN(value) || value == UndefinedDouble || value == UndefinedInt;
        }
    }
}
