using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Grids.Meshes;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Unity.Mathematics;

namespace Talneto.LanraTixPlatform.Geology.Core.Objects.Grids.Meshes
{
    /// <summary>
    /// Builds the quads of the face at the high-J end of the block, scanning each column of cells
    /// from the last J toward the first.
    /// </summary>
    internal class MeshJEnd : MeshCalculator
    {
        public MeshJEnd(int3 start, int3 end) : base(start, end) { }
        
        protected override IEnumerable<Quad> CalculateQuads(Grid3D grid, int verticalUpscaling)
        {
            for (int k = Start.z; k < End.z; k += verticalUpscaling)
            {
                for (int i = Start.x; i < End.x; i++)
                {
                    bool prevValid = false;
                   // Starts at End.y inclusive, so the cell at End.y is tested as well.
                   for (int j = End.y; j >= Start.y; j--)
                   {
                       if (!GetIndexes(grid, i, j, k, verticalUpscaling, out int3 indexes))
                       {
                           prevValid = false;
                           continue;
                       }
                       
                       // Only the first valid cell after an invalid one, or at the start of the
                       // scan, yields a quad, giving one face per run of valid cells.
                       if (prevValid)
                           continue;
                       
                       prevValid = true;
                        
                       // Same row-major stack layout as the cell index: NI * j + i.
                       int stackIndex = grid.NI * j + i;
                       var stack = grid.Stacks[stackIndex];
                        
                       var availablePillar2 = stack.Pillar2;
                       var availablePillar3 = stack.Pillar3;
                       
                       // Uses pillars 2 and 3 at their SE and SW corners, spanning from the top of
                       // layer k + indexes.x to the bottom of layer k + indexes.y.
                       yield return new Quad(indexes.z,
                            availablePillar2.GetLocation(k + indexes.x, 
                                top: true, PillarDirection.SE),
                            availablePillar3.GetLocation(k + indexes.x,
                                top: true, PillarDirection.SW),
                            availablePillar2.GetLocation(k + indexes.y,
                                top: false, PillarDirection.SE),
                            availablePillar3.GetLocation(k + indexes.y, 
                                top: false, PillarDirection.SW));
                   }
                } 
            }
        }
    }
}
