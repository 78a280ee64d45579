/*
 * Masks grid cells for mesh display. GridFilter holds one visibility flag per cell, and
 * PropertyFilters maps a property name to its accepted integer values. Init must run before Reset
 * or SetFilter, because GridFilter starts as null.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids
{
  public class Grid3DMeshFilter
  {
    public Dictionary<string, List<int>> PropertyFilters = new Dictionary<string, List<int>>();
    public bool[] GridFilter;
    public bool UseFilter;

    /// <summary>
    /// The dictionary indexer throws KeyNotFoundException when the property has no list.
    /// </summary>
    public bool IsPartOfFilter(string propertyName, int value)
    {
      return PropertyFilters[propertyName].Contains(value);
    }

    /// <summary>
    /// Stores a copy, so later changes to the mask do not touch the caller's array.
    /// </summary>
    public void Init(bool[] values) { GridFilter = values.ToArray(); }

    public void Reset()
    {
      PropertyFilters = new Dictionary<string, List<int>>();
      for (var index = 0; index < GridFilter.Length; index++)
        GridFilter[index] = true;

      UseFilter = false;
    }

    /// <summary>
    /// Combines with AND, so filters applied one after another intersect. A cell once excluded
    /// stays excluded until Reset.
    /// </summary>
    public void SetFilter(string propertyName, int index, int filterIndex)
    {
      GridFilter[index] = GridFilter[index] && IsPartOfFilter(propertyName, filterIndex);
    }

    /// <summary>
    /// Produces text such as "Zone: 1 2 Facies: 3 ", with no separator between keys.
    /// </summary>
    public string GetFilterText()
    {
      string result = string.Empty;
      foreach (string key in PropertyFilters.Keys)
      {
        result += key + ": ";
        foreach (int index in PropertyFilters[key])
          result += index + " ";
      }
      return result;
    }
  }
}
