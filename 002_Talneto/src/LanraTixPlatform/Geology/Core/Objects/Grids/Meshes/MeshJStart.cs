using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Grids.Meshes;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Unity.Mathematics;

namespace Talneto.LanraTixPlatform.Geology.Core.Objects.Grids.Meshes
{
    /// <summary>
    /// Builds the quads of the face at the low-J start of the block, scanning each column of cells
    /// from the first J upwards.
    /// </summary>
    internal class MeshJStart : MeshCalculator
    {
        public MeshJStart(int3 start, int3 end) : base(start, end) { }
        
        protected override IEnumerable<Quad> CalculateQuads(Grid3D grid, int verticalUpscaling)
        {
            for (int k = Start.z; k < End.z; k += verticalUpscaling)
            {
                for (int i = Start.x; i < End.x; i++)
                {
                    bool prevValid = false;
                    // Includes End.y, mirroring the inclusive start of the J-end scan.
                    for (int j = Start.y; j <= End.y; j++)
                    {
                        if (!GetIndexes(grid, i, j, k, verticalUpscaling, out int3 indexes))
                        {
                            prevValid = false;
                            continue;
                        }
                        
                        // After a valid cell, the following valid cells are skipped until an
                        // invalid one resets the flag, so only the low-J edge of each valid run
                        // gets a face.
                        if (prevValid)
                            continue;

                        prevValid = true;
                        
                        int stackIndex = grid.NI * j + i;
                        var stack = grid.Stacks[stackIndex];
                        
                        // Pillars 0 and 1 lie on the low-J side, read at their NE and NW corners.
                        var availablePillar0 = stack.Pillar0;
                        var availablePillar1 = stack.Pillar1;
                        
                        yield return new Quad(indexes.z,
                            availablePillar0.GetLocation(k + indexes.x, 
                                top: true, PillarDirection.NE),
                            availablePillar1.GetLocation(k + indexes.x,
                                top: true, PillarDirection.NW),
                            availablePillar0.GetLocation(k + indexes.y,
                                top: false, PillarDirection.NE),
                            availablePillar1.GetLocation(k + indexes.y, 
                                top: false, PillarDirection.NW));
                    }
                } 
            }
        }
    }
}
