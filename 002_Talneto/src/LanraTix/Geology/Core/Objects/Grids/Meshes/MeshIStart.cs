using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Unity.Mathematics;

namespace Talneto.LanraTix.Geology.Core.Objects.Grids.Meshes
{
  public class MeshIStart : MeshCalculator
  {
    public MeshIStart(int3 start, int3 end) : base(start, end)
    {
    }
    
    protected override IEnumerable<Quad> CalculateQuads(Grid3D grid, int verticalUpscaling)
    {
      for (int k = Start.z; k < End.z; k += verticalUpscaling)
      for (int j = Start.y; j < End.y; j++)
      {
        bool prevValid = false;
        // The loop bound is inclusive of End.x, unlike the J and K loops.
        for (var i = Start.x; i <= End.x; i++)
        {
          if (!GetIndexes(grid, i, j, k, verticalUpscaling, out int3 idx))
          {
            prevValid = false;
            continue;
          }

          // Cells after the first in a run are skipped, so only the start of each run gets a face.
          if (prevValid)
            continue;

          prevValid = true;

          int gridIndex = grid.NI * j + i;
          IGrid3DPillar pillar0 = grid.Stacks[gridIndex].Pillar0;
          IGrid3DPillar pillar2 = grid.Stacks[gridIndex].Pillar2;

          // The top corners use the first valid layer and the bottom corners use the boundary
          // below the last valid layer. The quad therefore spans the block's valid layers, and it
          // is indexed by the block's top cell.
          yield return new Quad(
            idx.z,
            pillar0.GetLocation(k + idx.x, true, PillarDirection.NE),
            pillar2.GetLocation(k + idx.x, true, PillarDirection.SE),
            pillar0.GetLocation(k + idx.y, false, PillarDirection.NE),
            pillar2.GetLocation(k + idx.y, false, PillarDirection.SE));
        }
      }
    }
  }
}
