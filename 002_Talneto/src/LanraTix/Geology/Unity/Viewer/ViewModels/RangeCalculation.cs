using System;

namespace Talneto.LanraTix.Geology.Unity.Viewer.ViewModels
{
	/// <summary>
	/// Maps labda 0..1 onto min..max and back, linearly or on a log10 scale (min and max above 0).
	/// </summary>
	internal static class RangeCalculation
	{
		public static float Value(float labda, float min, float max, bool logarithmic)
		{
			if (!logarithmic) return min + labda * (max - min);
			var logMin = Math.Log10(min);
			return (float)Math.Pow(10, logMin + labda * (Math.Log10(max) - logMin));
		}

		public static float Labda(float value, float min, float max, bool logarithmic)
		{
			if (!logarithmic) return max == min ? 0f : (value - min) / (max - min);
			var logMin = Math.Log10(min);
			var span = Math.Log10(max) - logMin;
			return span == 0 ? 0f : (float)((Math.Log10(value) - logMin) / span);
		}
	}
}
