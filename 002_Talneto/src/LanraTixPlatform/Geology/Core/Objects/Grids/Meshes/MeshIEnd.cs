using System.Collections.Generic;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Grids.Meshes;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Unity.Mathematics;

namespace Talneto.LanraTixPlatform.Geology.Core.Objects.Grids.Meshes
{
    internal class MeshIEnd : MeshCalculator
    {
        public MeshIEnd(int3 start, int3 end) : base(start, end) { }
        
        protected override IEnumerable<Quad> CalculateQuads(Grid3D grid, int verticalUpscaling)
        {
            for (int k = Start.z; k < End.z; k += verticalUpscaling)
            {
                for (int j = Start.y; j < End.y; j++)
                {
                    bool prevValid = false;
                    // Scans from End.x inclusive downwards, so the cell at End.x is tested too,
                    // unlike the exclusive bounds of the J and K loops.
                    for (int i = End.x; i >= Start.x; i--)
                    {
                        if (!GetIndexes(grid, i, j, k, verticalUpscaling, out int3 indexes))
                        {
                            prevValid = false;
                            continue;
                        }
                        
                        // Only the first valid cell met after an invalid run yields a quad, so
                        // each run of valid cells along the row gets one face on its high-I side.
                        if (prevValid)
                            continue;

                        prevValid = true;
                        
                        // Stacks are stored row-major by J then I, so with NI = 10 the cell i = 3,
                        // j = 2 maps to stack 23.
                        int stackIndex = grid.NI * j + i;
                        var stack = grid.Stacks[stackIndex];
                        
                        var availablePillar1 = stack.Pillar1;
                        var availablePillar3 = stack.Pillar3;
                        
                        // Uses the SW-side corners of pillars 1 and 3, from the top of layer k +
                        // indexes.x to the bottom of layer k + indexes.y.
                        yield return new Quad(indexes.z,
                            availablePillar1.GetLocation(k + indexes.x, 
                                top: true, PillarDirection.NW),
                            availablePillar3.GetLocation(k + indexes.x,
                                top: true, PillarDirection.SW),
                            availablePillar1.GetLocation(k + indexes.y,
                                top: false, PillarDirection.NW),
                            availablePillar3.GetLocation(k + indexes.y, 
                                top: false, PillarDirection.SW));
                    }
                }    
            }
        }
    }
}
