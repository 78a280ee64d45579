/*
 * Serves as the base for face-mesh builders. A subclass yields quads, and CalculateMesh appends
 * each one as four vertices and two triangles, recording the quad's grid index in Indexes.
 * GetIndexes helps subclasses find the valid layers inside a vertical block. The lists are never
 * cleared, so repeated calls keep appending.
 */
using System.Collections.Generic;
using System.Threading;
using Unity.Mathematics;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids.Meshes
{
  public abstract class MeshCalculator
  {
    public List<Vector3> Vertices { get; } = new List<Vector3>();
    public List<int> Triangles { get; } = new List<int>();
    public List<int> Indexes { get; } = new List<int>();
    protected readonly int3 Start;
    protected readonly int3 End;

    protected struct Quad
    {
      public int Index;
      public Vector3 P1;
      public Vector3 P2;
      public Vector3 P3;
      public Vector3 P4;

      public Quad(int index, Vector3 p1, Vector3 p2, Vector3 p3, Vector3 p4)
      {
        Index = index;
        P1 = p1;
        P2 = p2;
        P3 = p3;
        P4 = p4;
      }
    }

    protected MeshCalculator(int3 start, int3 end)
    {
      Start = start;
      End = end;
    }

    /// <summary>
    /// Cancellation is checked before each quad and leaves the mesh built so far. Example: the
    /// second quad uses vertices 4 to 7, giving triangles (4,5,6) and (5,7,6).
    /// </summary>
    public void CalculateMesh(Grid3D grid, int verticalUpscaling, CancellationToken token)
    {
      int vertexIndex = 0;

      foreach (var quad in CalculateQuads(grid, verticalUpscaling))
      {
        if (token.IsCancellationRequested)
          return;

        Indexes.Add(quad.Index);
        Vertices.AddRange(new[] { quad.P1, quad.P2, quad.P3, quad.P4 });
        Triangles.AddRange(new[] { vertexIndex, vertexIndex + 1, vertexIndex + 2 });
        Triangles.AddRange(new[] { vertexIndex + 1, vertexIndex + 3, vertexIndex + 2 });
        vertexIndex += 4;
      }
    }

    /// <summary>
    /// Scans blockSize layers from k. x returns the first valid offset, y the last, and z the grid
    /// index of layer k; the result is false if no layer is valid.
    /// </summary>
    protected bool GetIndexes(Grid3D grid, int i, int j, int k, int verticalUpscaling, out int3 indexes)
    {
      int? originIndex = null;
      int first = -1;
      int last = -1;

      var blockSize = verticalUpscaling;
      // Clips the last block. Example: upscaling 4, k=8 and End.z=10 give 4 - (12 - 10) = 2
      // layers.
      if (verticalUpscaling != 1 && k + verticalUpscaling >= End.z)
        blockSize = verticalUpscaling - (k + verticalUpscaling - End.z);

      for (int x = 0; x < blockSize; x++)
      {
        int gridIndex = grid.GetIndex(i, j, k);
        originIndex ??= gridIndex;

        if (grid.IsValidCell(gridIndex))
        {
          if (first < 0)
            first = x;
          last = x;
        }

        k++;
      }

      indexes = new int3(first, last, originIndex.GetValueOrDefault());
      return first >= 0;
    }

    protected abstract IEnumerable<Quad> CalculateQuads(Grid3D grid, int verticalUpscaling);
  }
}
