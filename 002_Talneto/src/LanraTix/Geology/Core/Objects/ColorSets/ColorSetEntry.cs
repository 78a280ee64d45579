/*
 * Holds one colour-map stop together with the gradient settings for the interval above it. Both
 * classes are serializable plain fields.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.ColorSets
{
  [Serializable]
  public class ColorSetEntry
  {
    public string Name;
    public Color ColorBelow;
    public Color ColorAbove;
    public double Value;
    public int Pattern;
    public double Position;
    public bool UseTwoColors;
    public ColorSetEntryIntervalAbove IntervalAbove;

    /// <summary>
    /// Returns 1 when the nonlinear gradient is off. Otherwise the result is (NonlinearGradient -
    /// 0.5) * 20, moved one step away from zero. Examples: 0.75 gives 6, 0.25 gives -6, and 0.5
    /// gives 0, which becomes -1.
    /// </summary>
    public double GetPower()
    {
      double power = 1.0;
      if (IntervalAbove.UseNonlinearGradient)
      {
        power = (IntervalAbove.NonlinearGradient - 0.5) * 20.0;
        power += power > 0.0 ? 1.0 : -1.0;
      }

      return power;
    }
  }

  [Serializable]
  public class ColorSetEntryIntervalAbove
  {
    public int ColorInterpolation;
    public double Brightness;
    public double Saturation;
    public double NonlinearGradient;
    public bool UseEmphasize;
    public bool UseNonlinearGradient;
  }
}
