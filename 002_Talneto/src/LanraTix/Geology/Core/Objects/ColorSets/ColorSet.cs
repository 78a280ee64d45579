/*
 * Keeps a named colour map as a list of entries. Adding an entry at the end or inserting one at
 * the front both recompute the display range from every entry's Value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.ColorSets
{
  public class ColorSet
  {
    public string Name { get; set; }
    public SourceType SourceType { get; set; }
    public List<ColorSetEntry> Entries { get; set; }
    public bool IsDiscrete { get; set; }
    public bool IsLogarithmic { get; set; }
    public int LimitStrategy { get; set; } = 2;
    public Color UndefinedColor { get; set; } = Color.gray;
    public float UndefinedAlpha { get; set; } = 1f;

    /// <summary>
    /// Until the first entry is added, the defaults put DisplayMin above DisplayMax.
    /// </summary>
    public double DisplayMin { get; set; } = 1e+38;
    public double DisplayMax { get; set; } = -1e+30;

    public ColorSet(string name, bool isDiscrete = false)
    {
      Name = name;
      IsDiscrete = isDiscrete;
      Entries = new List<ColorSetEntry>();
    }

    public void AddEntry(ColorSetEntry entry)
    {
      Entries.Add(entry);
      UpdateRanges();
    }

    public void InsertEntry(ColorSetEntry entry)
    {
      Entries.Insert(0, entry);
      UpdateRanges();
    }

    /// <summary>
    /// Scans every entry for the smallest and largest Value, starting from ±1e10. Example: values
    /// 5, -3 and 12 give a range of -3 to 12. The scan runs only after an add or insert, so the
    /// list is never empty here.
    /// </summary>
    private void UpdateRanges()
    {
      double newMin = 10000000000.0;
      double newMax = -10000000000.0;
      foreach (ColorSetEntry colorSetEntry in Entries)
      {
        newMin = Math.Min(newMin, colorSetEntry.Value);
        newMax = Math.Max(newMax, colorSetEntry.Value);
      }

      DisplayMin = newMin;
      DisplayMax = newMax;
    }
  }
}
