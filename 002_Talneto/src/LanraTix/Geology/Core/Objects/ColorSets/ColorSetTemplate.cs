/*
 * Holds serializable display settings that refer to a colour set by name, plus a list wrapper for
 * storing several of them. Each Set method assigns its value and then raises its own event with
 * the template, so listeners can react. Writing the public fields directly raises no event.
 */
using System;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects.ColorSets
{
  [Serializable]
  public class ColorSetTemplateList
  {
    public List<ColorSetTemplate> Templates;

    public ColorSetTemplateList(List<ColorSetTemplate> templates)
    {
      Templates = templates;
    }
  }

  [Serializable]
  public class ColorSetTemplate
  {
    public string Name;
    public string ColorSetName;
    /// <summary>
    /// As in ColorSet, the defaults put the minimum above the maximum until a range is set.
    /// </summary>
    public double DisplayMin = 1e+38;
    public double DisplayMax = -1e+30;
    public bool Inverted;
    public bool Contouring;
    public int ContouringSteps = 10;

    public event Action<ColorSetTemplate> ColorSetNameChanged;
    public event Action<ColorSetTemplate> DisplayRangeChanged;
    public event Action<ColorSetTemplate> InvertedValueChanged;
    public event Action<ColorSetTemplate> ContouringValueChanged;
    public event Action<ColorSetTemplate> ContouringStepsValueChanged;

    /// <summary>
    /// The event fires even when the name is unchanged, and the same holds for the other setters.
    /// </summary>
    public void SetColorSet(string colorSetName)
    {
      ColorSetName = colorSetName;
      ColorSetNameChanged?.Invoke(this);
    }

    /// <summary>
    /// Both bounds are assigned before a single event, so listeners never see a half-updated pair.
    /// No min-below-max check is made.
    /// </summary>
    public void SetDisplayRange(double displayMin, double displayMax)
    {
      DisplayMin = displayMin;
      DisplayMax = displayMax;
      DisplayRangeChanged?.Invoke(this);
    }

    public void SetInverted(bool inverted)
    {
      Inverted = inverted;
      InvertedValueChanged?.Invoke(this);
    }

    public void SetContouring(bool contouring)
    {
      Contouring = contouring;
      ContouringValueChanged?.Invoke(this);
    }

    public void SetContouringSteps(int contouringSteps)
    {
      ContouringSteps = contouringSteps;
      ContouringStepsValueChanged?.Invoke(this);
    }
  }
}
