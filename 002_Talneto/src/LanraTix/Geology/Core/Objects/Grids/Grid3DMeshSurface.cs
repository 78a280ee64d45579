/*
 * Holds the vertex list, triangle index list and Indexes list of a mesh, tagged with a file name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids
{
  public class Grid3DMeshSurface
  {
    /// <summary>
    /// Each access returns a new instance, so a caller that fills it does not affect others.
    /// </summary>
    public static Grid3DMeshSurface Empty => new Grid3DMeshSurface(string.Empty);

    public string FileName { get; }
    public List<Vector3> Vertices { get; } = new List<Vector3>();
    public List<int> Triangles { get; } = new List<int>();
    public List<int> Indexes { get; } = new List<int>();

    public Grid3DMeshSurface(string fileName)
    {
      FileName = fileName;
    }
  }
}
