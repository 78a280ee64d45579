/*
 * Builds a Grid3D corner-point grid from a PillarGrid buffer and chooses a reader by the buffer's
 * version. The readers fill Grid3DPillar objects from pillar coordinates and depths, then link
 * four pillars into one Grid3DStack per (i, j) cell column. Version 1 first scans its depths for
 * neighboring cells that disagree at shared corners, and on any mismatch gives each stack its own
 * pillars. After reading, ImportAsync adds default and imported properties, applies the
 * active-cell array and derives faults.
 */
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry.Unity;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Grids;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Processors.Converters;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Objects;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Constants;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using PillarGrid = Talneto.LanraTix.Data.Geometry.Unity.PillarGrid;
using Pillar = Talneto.LanraTix.Data.Geometry.Unity.Pillar;
using Talneto.LanraTix.Data.Geometry;
using UnityEngine;
using Talneto.LanraTix.Data.Repository;
using System.Linq;
using float3 = Talneto.LanraTix.Data.Geometry.float3;
using ExtentT = Talneto.LanraTix.Data.Geometry.Unity.ExtentT;

namespace Talneto.LanraTix.Geology.Core.Processors.Import
{
    public class PillarGridImportProcessor : BufferProcessorBase<PillarGridT>
    {
        #region Fields

        /// <summary>
        /// Marks a missing pillar location; every component is NaN, so arithmetic on it stays NaN.
        /// </summary>
        private static readonly Vector3 UndefinedVector3 = new Vector3(float.NaN, float.NaN, float.NaN);

        #endregion

        #region Constructors

        public PillarGridImportProcessor() : base(typeof(Grid3D), "3D Grid") { }

        #endregion

        #region Protected methods

        /// <summary>
        /// Declares the entity, extent and pillar grid siblings as this import's parts, in that
        /// order.
        /// </summary>
        protected override IEnumerable<ProcessorPart> GetParts(IRepositoryBlob root)
        {
            yield return ProcessorPart.For(root.FindSibling<EntityT>());
            yield return ProcessorPart.For(root.FindSibling<ExtentT>());
            yield return ProcessorPart.For(root.FindSibling<PillarGridT>());
        }

        /// <summary>
        /// Runs in a fixed order: create an empty grid sized from the buffer's I, J and K, fill
        /// pillars and stacks with the version's reader, then add properties, apply the active-cell
        /// array and derive faults. A version other than 1, 2 or 3 matches no case, and the grid
        /// goes through the later steps with no pillars or stacks.
        /// </summary>
        protected override async Task<IEnumerable<IItem>> ImportAsync(IRepositoryBlob blob, ProcessorContext context)
        {
            var data  = await blob.ReadBuffered(PillarGrid.GetRootAsPillarGrid);
            var items = new List<IItem>();

            var dim  = data.Dimensions.Value;
            var grid = await blob.FromEntityBlob(entity => new Grid3D(
                entity.Id,
                new global::Unity.Mathematics.int3(dim.I, dim.J, dim.K)
            ));
            grid.Mesh.CacheFolder = context.Project.Folder;
            
            switch(data.Version)
            {
                case 1:
                    if(CheckIfFaultsArePresent(data))
                        ReadVersion1WithFaults(grid, data);
                    else
                        ReadVersion1NoFaults(grid, data);
                    break;
                case 2:
                    ReadVersion2(grid, data);
                    break;
                case 3:
                    ReadVersion3(grid, data);
                    break;
            }

            // Properties are added only after pillars and stacks exist; imported ones are looked
            // up from the parent of the current tree.
            grid.CreateDefaultProperties();
            grid.CreateTestGridHelperProperty();
            await PropertyImportProcessor.AddPropertiesAsync(grid, context.With(context.Tree.Parent));

            await grid.EnsureActnumAsync(data.GetActNumArray());

            // Version 3 is the only reader that fills the per-corner depth arrays on pillars, so
            // faults come from pillars there and from stacks otherwise.
            if(data.Version == 3)
                grid.CalculateFaultsFromPillars();
            else
                grid.CalculateFaultsFromStacks();

            items.Add(grid);
            return items;
        }



        /// <summary>
        /// Reads version 2 3D grid data
        /// </summary>
        private void ReadVersion2(Grid3D grid, PillarGrid data)
        {
            // Coord holds a top and a base vertex for each of the (NI+1)*(NJ+1) pillars in j-major
            // order, so index advances by two per pillar.
            int index = 0;
            var vertices = data.GetCoordAs<Vector3>();
            var depths = data.GetZCornBytes();
            for (int j = 0; j <= grid.NJ; j++)
            {
                for(int i = 0; i <= grid.NI; i++)
                {
                    var top = vertices[index++];
                    var bottom = vertices[index++];
                    var pillar = CreateGrid3DPillar(top, bottom, grid.NK);

                    // Depths are stored per pillar, NK+1 values each, in the same order. With NI=2
                    // and NK=3, pillar (i=1, j=1) starts at 4*3*1 + 1*4 = 16 and reads 16 to 19.
                    int startIndex = (grid.NK + 1) * (grid.NI + 1) * j + i * (grid.NK + 1);
                    for (int k = 0; k <= grid.NK; k++)
                    {
                        float depth = depths[startIndex + k];
                        if (float.IsNaN(depth))
                            depth = Values.UndefinedFloat;
                        pillar.Depths[k] = depth;
                    }

                    pillar.Prepare();
                    grid.Pillars.Add(pillar);
                }
            }

            for (int j = 0; j < grid.NJ; j++)
            {
                for (int i = 0; i < grid.NI; i++)
                {
                    // Cell (i, j) uses the pillars at columns i and i+1 on rows j and j+1. With
                    // NI=2, cell (1, 0) uses pillars 1, 2, 4 and 5.
                    int idx1 = (grid.NI + 1) * j + i;
                    int idx2 = idx1 + 1;
                    int idx3 = idx1 + grid.NI + 1;
                    int idx4 = idx3 + 1;

                    var p1 = grid.Pillars[idx1];
                    var p2 = grid.Pillars[idx2];
                    var p3 = grid.Pillars[idx3];
                    var p4 = grid.Pillars[idx4];

                    var stack = new Grid3DStack
                    {
                        I = i, J = j,
                        Pillar0 = p1, Pillar1 = p2, Pillar2 = p3, Pillar3 = p4
                    };
                    grid.Stacks.Add(stack);
                }
            }
        }

        /// <summary>
        /// Reads a flat corner-depth array in which every cell stores its own corners, and picks
        /// one value per shared pillar. Each layer has a top face and a bottom face of offset =
        /// 4*NI*NJ values each, in rows of 2*NI values, two rows per cell row. This reader runs
        /// only when CheckIfFaultsArePresent found shared corners equal, so a single cell's corner
        /// can stand for the pillar.
        /// </summary>
        private void ReadVersion1NoFaults(Grid3D grid, PillarGrid data)
        {
            var vertices = data.GetCoordAs<Vector3>();
            var depths = data.GetZCornBytes();
            int index = 0;
            for (int j = 0; j <= grid.NJ; j++)
            {
                for (int i = 0; i <= grid.NI; i++)
                {
                    var top = vertices[index++];
                    var bottom = vertices[index++];
                    var pillar = CreateGrid3DPillar(top, bottom, grid.NK);
                    pillar.Index = index;
                    var offset = grid.NI * 2 * grid.NJ * 2;
                    for (int k = 0; k <= grid.NK; k++)
                    {
                        // id is the corner of cell (i, j) that touches pillar (i, j): row 2j,
                        // column 2i. Pillars on the last row or column have no such cell and take
                        // the neighbor's far corner instead: one row back, one column back, or,
                        // for the last pillar, the far corner of the last cell.
                        int id = grid.NI * 4 * j + i * 2;
                        if (i < grid.NI && j == grid.NJ)
                        {
                            id -= grid.NI * 2;
                        }
                        else if (i == grid.NI && j < grid.NJ)
                        {
                            id -= 1;
                        }
                        else if (i == grid.NI && j == grid.NJ)
                        {
                            id = grid.NI * 4 * (j - 1) + ((i - 1) * 2) + grid.NI * 2 + 1;
                        }

                        // x skips 2*offset per layer to reach layer k's top face. For k equal to
                        // NK it steps back one offset to the last layer's bottom face. With NI=2,
                        // NJ=1 and NK=1, offset is 8, so pillar (1, 0) reads 2 for k=0 and 16 + 2
                        // - 8 = 10 for k=1.
                        int x = k * 2 * offset + id;
                        if (k == grid.NK)
                            x -= offset;

                        float depth = depths[x];
                        if (float.IsNaN(depth))
                            depth = Values.UndefinedFloat;
                        pillar.Depths[k] = depth;
                    }

                    pillar.Prepare();
                    grid.Pillars.Add(pillar);
                }
            }

            for (int j = 0; j < grid.NJ; j++)
            {
                for(int i = 0; i < grid.NI; i++)
                {
                    int idx1 = (grid.NI + 1) * j + i;
                    int idx2 = idx1 + 1;
                    int idx3 = idx1 + grid.NI + 1;
                    int idx4 = idx3 + 1;

                    var p1 = grid.Pillars[idx1];
                    var p2 = grid.Pillars[idx2];
                    var p3 = grid.Pillars[idx3];
                    var p4 = grid.Pillars[idx4];

                    var stack = new Grid3DStack
                    {
                        I = i, J = j,
                        Pillar0 = p1, Pillar1 = p2, Pillar2 = p3, Pillar3 = p4
                    };
                    grid.Stacks.Add(stack);
                }
            }
        }

        /// <summary>
        /// Gives every cell four pillars of its own so that corners split by a fault keep separate
        /// depths. grid.Pillars grows by four per cell, so positions in it do not follow the
        /// (NI+1)*j + i indexing of the other readers.
        /// </summary>
        private void ReadVersion1WithFaults(Grid3D grid, PillarGrid data)
        {
            var vertices = data.GetCoordAs<Vector3>();
            var depths = data.GetZCornBytes();

            for (int j = 0; j < grid.NJ; j++)
            {
                for (int i = 0; i < grid.NI; i++)
                {
                    //Taking vertex for 4 pillars
                    int idx1 = (grid.NI + 1) * j + i;
                    int idx2 = idx1 + 1;
                    int idx3 = idx1 + grid.NI + 1;
                    int idx4 = idx3 + 1;
                    // Coord is still indexed per shared pillar position, top at 2n and base at
                    // 2n+1, so neighboring cells receive copies of the same pillar line.
                    var p1Top = vertices[idx1 * 2];
                    var p2Top = vertices[idx2 * 2];
                    var p3Top = vertices[idx3 * 2];
                    var p4Top = vertices[idx4 * 2];

                    var p1Base = vertices[idx1 * 2 + 1];
                    var p2Base = vertices[idx2 * 2 + 1];
                    var p3Base = vertices[idx3 * 2 + 1];
                    var p4Base = vertices[idx4 * 2 + 1];

                    //Create pillars
                    var pillar1 = CreateGrid3DPillar(p1Top, p1Base, grid.NK);
                    var pillar2 = CreateGrid3DPillar(p2Top, p2Base, grid.NK);
                    var pillar3 = CreateGrid3DPillar(p3Top, p3Base, grid.NK);
                    var pillar4 = CreateGrid3DPillar(p4Top, p4Base, grid.NK);

                    //Creating stack
                    var stack = new Grid3DStack { I = i, J = j, Pillar0 = pillar1, Pillar1 = pillar2, Pillar2 = pillar3, Pillar3 = pillar4 };

                    //Taking depths from 4 corners for each layer
                    var offset = grid.NI * 2 * grid.NJ * 2;
                    for (int k = 0; k <= grid.NK; k++)
                    {
                        // The corners of cell (i, j) sit at columns 2i and 2i+1 of rows 2j and
                        // 2j+1, in the order of Pillar0 to Pillar3. The face offset x follows the
                        // same top-face and last-bottom-face rule as ReadVersion1NoFaults.
                        int id1 = grid.NI * 4 * j + i * 2;
                        int id2 = id1 + 1;
                        int id3 = id1 + grid.NI * 2;
                        int id4 = id3 + 1;

                        int x = k * 2 * offset;
                        if (k == grid.NK)
                            x -= offset;

                        var depth1 = depths[x + id1];
                        var depth2 = depths[x + id2];
                        var depth3 = depths[x + id3];
                        var depth4 = depths[x + id4];

                        stack.Pillar0.Depths[k] = !float.IsNaN(depth1) ? depth1 : Values.UndefinedFloat;
                        stack.Pillar1.Depths[k] = !float.IsNaN(depth2) ? depth2 : Values.UndefinedFloat;
                        stack.Pillar2.Depths[k] = !float.IsNaN(depth3) ? depth3 : Values.UndefinedFloat;
                        stack.Pillar3.Depths[k] = !float.IsNaN(depth4) ? depth4 : Values.UndefinedFloat;
                    }

                    pillar1.Prepare();
                    pillar2.Prepare();
                    pillar3.Prepare();
                    pillar4.Prepare();

                    grid.Stacks.Add(stack);
                    grid.Pillars.AddRange(new List<IGrid3DPillar> { pillar1, pillar2, pillar3, pillar4 });
                }
            }
        }

        /// <summary>
        /// Reads version 3 3D grid data with pillars and tops+bottoms
        /// </summary>
        private void ReadVersion3(Grid3D grid, PillarGrid data)
        {
            // Pillars are taken in stored order, one per record. The stack loop below indexes that
            // order by (NI+1)*j + i.
            for (int i = 0; i < data.PillarsLength; i++)
            {
                //Tops and pillars of pillar - coord[0] and coord[1]
                Pillar pillar = data.Pillars(i).Value;
                // Coord(0) is the top and Coord(1) the base, with NaN for either that has no
                // value. nk is 0 because the depth arrays are replaced from the record just after.
                if (pillar.CoordLength > 0)
                {
                    var c0 = pillar.Coord(0);
                    var c1 = pillar.Coord(1);
                    var locationTop = !c0.HasValue ? UndefinedVector3 : new Vector3(c0.Value.X, c0.Value.Y, c0.Value.Z);
                    var locationBase = c1.HasValue ? new Vector3(c1.Value.X, c1.Value.Y, c1.Value.Z) : UndefinedVector3;
                    var grid3dPillar = CreateGrid3DPillar(locationTop, locationBase, 0);
                    grid3dPillar.Index = pillar.Index;
                    grid3dPillar.DisplacementDirection = (DisplacementDirection)pillar.DisplacementDirection;

                    //Read depths arrays for each corner
                    grid3dPillar.Depths = pillar.GetDepthsSwArray();
                    grid3dPillar.DepthsSE = pillar.GetDepthsSeArray();
                    grid3dPillar.DepthsNW = pillar.GetDepthsNwArray();
                    grid3dPillar.DepthsNE = pillar.GetDepthsNeArray();
                    grid3dPillar.Prepare();
                    grid.Pillars.Add(grid3dPillar);
                }
                else
                {
                    // A record without coordinates becomes an undefined pillar with no depths and
                    // no Prepare call. It is still added, so later records keep their positions in
                    // grid.Pillars.
                    var grid3dPillar = new Grid3DPillar();
                    grid3dPillar.Index = pillar.Index;
                    grid3dPillar.IsUndefined = true;
                    grid.Pillars.Add(grid3dPillar);
                }

            }

            for (int j = 0; j < grid.NJ; j++)
            {
                for (int i = 0; i < grid.NI; i++)
                {
                    //Taking vertex for 4 pillars
                    int idx1 = (grid.NI + 1) * j + i;
                    int idx2 = idx1 + 1;
                    int idx3 = idx1 + grid.NI + 1;
                    int idx4 = idx3 + 1;

                    var p1 = grid.Pillars[idx1];
                    var p2 = grid.Pillars[idx2];
                    var p3 = grid.Pillars[idx3];
                    var p4 = grid.Pillars[idx4];

                    //Creating stack
                    var stack = new Grid3DStack { I = i, J = j, Pillar0 = p1, Pillar1 = p2, Pillar2 = p3, Pillar3 = p4 };
                    grid.Stacks.Add(stack);
                }
            }
        }

        private bool CheckIfFaultsArePresent(PillarGrid data)
        {
            var I = data.Dimensions.Value.I;
            var J = data.Dimensions.Value.J;
            var K = data.Dimensions.Value.K;
            var offset = I * 2 * J * 2; //2 refers to top & bottom vertex, one layer has 4 corners -> 2 * 4 values

            //Check for same depths on 4 stack corners
            //Find neighbor pillars and compare their for same depth on the border
            //I direction
            var depths = data.GetZCornBytes();
            for (int y = 0; y < J; y++)
            {
                for (int x = 0; x < I - 1; x++)
                {
                    //Corners of two neighboring pillars
                    int idp1BR = I * 4 * y + x * 2;
                    int idp1TR = idp1BR + 1;
                    int idp1BL = idp1BR + I * 2 + 1;

                    int idp2BL = I * 4 * y + (x + 1) * 2;
                    int idp2TL = idp2BL + I * 2;
                    for (int z = 0; z <= K; z++)
                    {
                        int idepthz = z * 2 * offset;
                        int idepthzb = idepthz;
                        if (z == K)
                            idepthzb -= offset;

                        var d1TR = depths[idepthzb + idp1TR];
                        var d1BL = depths[idepthzb + idp1BL];
                        var d2BL = depths[idepthzb + idp2BL];
                        var d2TL = depths[idepthzb + idp2TL];

                        if (Math.Abs(d1TR - d2BL) > 0.001)
                            return true;
                        if (Math.Abs(d1BL - d2TL) > 0.001)
                            return true;
                    }
                }
            }

            //J direction
            for (int x = 0; x < I; x++)
            {
                for (int y = 0; y < J - 1; y++)
                {
                    //Corners of two neighboring pillars
                    int idp1BR = I * 4 * y + x * 2 + I * 2;
                    int idp1TR = idp1BR + 1;

                    int idp2BR = I * 4 * (y + 1) + x * 2;
                    int idp2TR = idp2BR + 1;
                    for (int z = 0; z <= K; z++)
                    {
                        int idepthz = z * 2 * offset;
                        int idepthzb = idepthz;
                        if (z == K)
                            idepthzb -= offset;

                        var d1BL = depths[idepthzb + idp1BR];
                        var d1TL = depths[idepthzb + idp1TR];
                        var d2BL = depths[idepthzb + idp2BR];
                        var d2TL = depths[idepthzb + idp2TR];

                        if (Math.Abs(d1BL - d2BL) > 0.001)
                            return true;
                        if (Math.Abs(d1TL - d2TL) > 0.001)
                            return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// A pillar is undefined when either end's z is NaN or equals Values.UndefinedFloat, or
        /// when its ends are less than 0.001 apart in z. For example, z values of -1500 and
        /// -1500.0005 give an undefined pillar. Undefined pillars get NaN locations but still get a
        /// depth array of nk+1 entries.
        /// </summary>
        private static Grid3DPillar CreateGrid3DPillar(Vector3 top, Vector3 bottom, int nk)
        {
            bool isUndefined = float.IsNaN(top.z) || Math.Abs(top.z - Values.UndefinedFloat) < float.Epsilon ||
                float.IsNaN(bottom.z) || Math.Abs(bottom.z - Values.UndefinedFloat) < float.Epsilon ||
                Math.Abs(bottom.z - top.z) < 0.001f;
            return new Grid3DPillar
            {
                Depths = new float[nk + 1],
                IsUndefined = isUndefined,
                LocationTop = isUndefined ? UndefinedVector3 : top,
                LocationBase = isUndefined ? UndefinedVector3 : bottom
            };
        }
        #endregion
    }
}
