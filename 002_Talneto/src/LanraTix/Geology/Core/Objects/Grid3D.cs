/*
 * Holds an NI×NJ×NK cell grid built on columns (stacks) of four pillars, and derives per-cell
 * depth, volume, activity and fault flags from them. Columns are addressed as j*NI+i and cells as
 * k*NI*NJ+j*NI+i, so Stacks must hold NI*NJ entries in that order. CreateDefaultProperties has to
 * run before EnsureActnumAsync, which reads the volume property it adds. EnsureActnumAsync in turn
 * creates the property-filter mask that UpdatePropertyFilter, GetInformation and IsValidCell read.
 * A cell counts as valid when it is active and passes whichever of the property-range filter and
 * the mesh's grid filter are switched on. Property values for a mesh view are pulled through that
 * view's index list into the helper property, which CreateTestGridHelperProperty must create
 * first.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Constants;
using Talneto.LanraTix.Geology.Core.Objects.Grids;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Unity.Mathematics;
using Debug = UnityEngine.Debug;

namespace Talneto.LanraTix.Geology.Core.Objects;
public class Grid3D : ItemWithProperties, IGrid3D
{
    /// <summary>
    /// Names of the properties added by CreateDefaultProperties; EnsureActnumAsync looks up the
    /// volume property by VolumePropertyName, so renaming it breaks that lookup.
    /// </summary>
    private const string DepthPropertyName = "Center Depth";
    private const string VolumePropertyName = "Volume";
    private const string HelperPropertyName = "Helper";
    /// <summary>
    /// Per-cell mask of cells passing the property range filter, indexed like Actnums; it is
    /// created as a copy of Actnums in EnsureActnumAsync, so it stays null until that has run.
    /// </summary>
    private bool[] m_propertyFilter;

    /// <summary>
    /// Dimensions map x, y and z to NI, NJ and NK; the mesh is given this grid only after they are
    /// set.
    /// </summary>
    public Grid3D(ItemId id, int3 dimensions) : base(id)
    {
        NI = dimensions.x;
        NJ = dimensions.y;
        NK = dimensions.z;

        Mesh = new Grid3DMesh(this);
    }

    public int NI { get; }
    public int NJ { get; }
    public int NK { get; }
    /// <summary>
    /// Product of the three dimensions, e.g. 10×20×5 gives 1000 cells; it sizes the per-cell arrays
    /// built here.
    /// </summary>
    public int NGridCellsTotal => NI * NJ * NK;
    public bool HasFaults { get; set; }
    public bool[] Actnums { get; private set; }
    public List<IGrid3DPillar> Pillars { get; } = new();
    public List<IGrid3DStack> Stacks { get; } = new();
    private Property HelperProperty { get; set; }

    public Grid3DMesh Mesh { get; }

    public bool UsePropertyFilter { get; set; }
    public bool UseStopWatch { get; set; }

    /// <summary>
    /// Passes straight through to the mesh filter's map from property name to an integer list.
    /// </summary>
    public Dictionary<string, List<int>> SelectedGridFilters
    {
        get => Mesh.Filter.PropertyFilters;
        set => Mesh.Filter.PropertyFilters = value;
    }

    public override List<IInformationItem> GetInformation()
    {
        var list = base.GetInformation();
        list.Add(new InformationItemIntTuple
        {
            Name = "Dimensions",
            Item1 = NI,
            Item2 = NJ,
            Item3 = NK
        });
        list.Add(new InformationItemText
        {
            Name = "Cells",
            Text = NGridCellsTotal.ToString()
        });

        if (Mesh.Filter.UseFilter)
        {
            var total = Mesh.Filter.GridFilter.Count(x => x);
            // The share is truncated: 250 of 1000 cells gives 0.25 × 100 = 25, shown as "250
            // (25%)".
            var percent = (int)((total / (float)NGridCellsTotal) * 100d);
            list.Add(new InformationItemText
            {
                Name = "Grid Filtered Cells",
                Text = $"{total} ({percent}%)"
            });
            
            list.Add(new InformationItemText
            {
                Name = "Grid Filter",
                Text = $"{Mesh.Filter.GetFilterText()}"
            });
        }

        // Reads m_propertyFilter, which exists only after EnsureActnumAsync has run.
        if (UsePropertyFilter)
        {
            var total = m_propertyFilter.Count(x => x);
            var percent = (int)((total / (float)NGridCellsTotal) * 100d);
            list.Add(new InformationItemText
            {
                Name = "Property Filtered Cells",
                Text = $"{total} ({percent}%)"
            });
        }

        return list;
    }

    /// <summary>
    /// Builds the activity mask. A supplied array of the right length is kept as the starting mask
    /// and can only have cells switched off; otherwise a fresh all-false array is filled in. A cell
    /// ends up active only if all eight corner depths of its layer are defined and its volume
    /// exceeds 0.0001.
    /// </summary>
    public async Task EnsureActnumAsync(bool[] actnums)
    {
        //handle entirely inactive grid
        var total = NI * NJ * NK;

        // A null or wrong-length array is ignored rather than rejected, so the mask always has
        // NI*NJ*NK entries.
        var validateActnums = (actnums != null) && (actnums.Length == total);

        Actnums = validateActnums ? actnums : new bool[total];

        //populate actnums through pillar validity check
        Parallel.For(0,
            NI * NJ,
            stackIndex =>
            {
                // Each iteration owns one column, so the parallel writes touch disjoint cells. The
                // column index splits back into i = idx % NI and j = idx / NI; e.g. NI = 10 and
                // idx = 23 give i = 3, j = 2.
                var i = stackIndex % NI;
                var j = stackIndex / NI;
                var stack = Stacks[stackIndex];

                // A column with undefined geometry has no active cells; in a fresh array they are
                // already false, so only a supplied mask needs clearing.
                if (stack.IsUndefined())
                {
                    if (validateActnums)
                    {
                        for (var k = 0; k < NK; k++)
                        {
                            var index = GetIndex(i, j, k);
                            Actnums[index] = false;
                        }
                    }

                    return;
                }

                for (var k = 0; k < NK; k++)
                {
                    // Layer k spans depth levels k and k + 1, and each of the four pillars is
                    // asked for its corner on the side facing this column; the first undefined
                    // value among the eight deactivates the cell.
                    var index = GetIndex(i, j, k);

                    {
                        // Cells already off in a supplied mask stay off, and no depth check can
                        // revive them.
                        if (validateActnums && !Actnums[index])
                        {
                            continue;
                        }

                        //ZCORN check to validate UNDEF values
                        if (Values.IsUndefined(stack.Pillar0.GetDepth(k, PillarDirection.NE)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar0.GetDepth(k + 1, PillarDirection.NE)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar1.GetDepth(k, PillarDirection.NW)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar1.GetDepth(k + 1, PillarDirection.NW)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar2.GetDepth(k, PillarDirection.SE)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar2.GetDepth(k + 1, PillarDirection.SE)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar3.GetDepth(k, PillarDirection.SW)))
                        {
                            Actnums[index] = false;
                        }
                        else if (Values.IsUndefined(stack.Pillar3.GetDepth(k + 1, PillarDirection.SW)))
                        {
                            Actnums[index] = false;
                        }
                        else
                        {
                            // Reached only when all eight corners are defined; this is what
                            // switches on the cells of a fresh mask.
                            Actnums[index] = true;
                        }
                    }
                }
            });

        // Requires the volume property from CreateDefaultProperties; First throws
        // InvalidOperationException if no property has that name.
        var volumeProperty = Properties.First(x => x.Name == VolumePropertyName);

        var volumeValues = await volumeProperty.Accessor.GetValues();

        for (var i = 0; i < NI * NJ * NK; i++)
        {
            // Runs after the parallel pass, so it sees the final mask; a volume of 0.0001 or less,
            // including zero or negative, deactivates the cell, with the volume array indexed like
            // the cells.
            Actnums[i] &= volumeValues[i] > 0.0001;
        }

        //setup property filter for cell volumes
        m_propertyFilter = Actnums.ToArray();
        
        // The mesh filter is seeded from the finished mask, so this call has to come after the
        // volume pass to include its exclusions.
        Mesh.Filter.Init(Actnums);
    }

    /// <summary>
    /// Marks each cell whose value is defined and lies in the inclusive range [rangeMin, rangeMax];
    /// e.g. with 0.1–0.3, a value of 0.3 passes and 0.31 fails. Empty values or a cancelled token
    /// switch the property filter off and return false without touching the mask. The method writes
    /// into m_propertyFilter, so EnsureActnumAsync must have run and the value array must not be
    /// longer than the mask.
    /// </summary>
    public async Task<bool> UpdatePropertyFilter(IProperty property,
        float rangeMin,
        float rangeMax,
        CancellationToken cancellationToken)
    {
        var values = await property.Accessor.GetValues();

        if (values.Length == 0 || cancellationToken.IsCancellationRequested)
        {
            UsePropertyFilter = false;
            return false;
        }

        // Cancellation is checked only once, before the loop; entries past the end of values keep
        // their previous state.
        for (var i = 0; i < values.Length; i++)
        {
            m_propertyFilter[i] = (values[i] >= rangeMin) && (values[i] <= rangeMax) &&
                                  !Values.IsUndefined(values[i]);
        }

        UsePropertyFilter = true;
        return true;
    }

    /// <summary>
    /// Turning the filter off resets the mesh filter and returns false. A non-null propertyFilters
    /// replaces the current selection after a reset, while null reapplies the selection the mesh
    /// filter already holds. Returns true once the filter has been applied.
    /// </summary>
    public async Task<bool> UpdateGridFilter(bool useFilter, Dictionary<string, List<int>> propertyFilters = null)
    {
        if (!useFilter)
        {
            Mesh.Filter.Reset();
            return false;
        }

        if (propertyFilters != null)
        {
            Mesh.Filter.Reset();
            Mesh.Filter.PropertyFilters = propertyFilters;
        }

        // Timing is logged through Debug.LogError only when UseStopWatch is set, and sw is
        // non-null exactly in those branches.
        Stopwatch sw = null;
        if (UseStopWatch)
        {
            sw = Stopwatch.StartNew();
        }

        if (UseStopWatch)
        {
            Debug.LogError("Grid3D.UpdateGridFilter STARTED");
        }

        await ApplyFilter();

        if (UseStopWatch)
        {
            Debug.LogError("Grid3D.UpdateGridFilter ENDED: " + sw.Elapsed);
        }

        if (UseStopWatch)
        {
            sw.Stop();
        }

        return true;
    }

    /// <summary>
    /// Fetches the values of every filtered property concurrently, then writes each cell's value
    /// into the mesh filter under that property's name. UseFilter is switched on only if at least
    /// one property returned values; names with no matching property, or with empty values, are
    /// skipped.
    /// </summary>
    private async Task ApplyFilter()
    {
        var propertyValues = new ConcurrentDictionary<string, float[]>();

        //PROPERTY VALUES-AS-FLOATS FETCH
        await Task.WhenAll(CreateUpdateGridFilterTasks(propertyValues));

        foreach (var key in propertyValues.Keys)
        {
            var values = propertyValues[key];

            for (var i = 0; i < values.Length; i++)
            {
                // The cast truncates toward zero, so a value of 2.9 is filed as 2.
                Mesh.Filter.SetFilter(key, i, (int)values[i]);
            }

            Mesh.Filter.UseFilter = true;
        }
    }

    public void CalculateFaultsFromStacks()
    {
        //calculate faults
        Parallel.For(0,
            NJ * NI,
            idx =>
            {
                var i = idx % NI;
                var j = idx / NI;

                var stack = Stacks[idx];

                if (i < NI - 1)
                {
                    var stackAtIp1 = Stacks[idx + 1];

                    var p = stack.Pillar1;
                    var q = stack.Pillar3;
                    var pp = stackAtIp1.Pillar0;
                    var qp = stackAtIp1.Pillar2;

                    for (var k = 0; k <= NK; k++)
                    {
                        if ((Math.Abs(p.Depths[k] - pp.Depths[k]) > 0.001f) ||
                            (Math.Abs(q.Depths[k] - qp.Depths[k]) > 0.001f))
                        {
                            // Neighbouring iterations can OR into the same stack, since this stack
                            // is also another column's neighbour, so the updates are serialised.
                            lock (Stacks)
                            {
                                stack.FaultSide |= Grid3DFaultSide.IEND;
                                stackAtIp1.FaultSide |= Grid3DFaultSide.ISTART;
                            }
                            HasFaults = true;
                            // One mismatching level is enough, since the remaining levels would
                            // only set the same flags.
                            break;
                        }
                    }
                }

                if (j < NJ - 1)
                {
                    // The +J neighbour lies one row of NI columns further on; Pillar2 and Pillar3
                    // are compared with the neighbour's Pillar0 and Pillar1.
                    var stackAtJp1 = Stacks[idx + NI];

                    var p = stack.Pillar2;
                    var q = stack.Pillar3;
                    var pp = stackAtJp1.Pillar0;
                    var qp = stackAtJp1.Pillar1;

                    for (var k = 0; k <= NK; k++)
                    {
                        if ((Math.Abs(p.Depths[k] - pp.Depths[k]) > 0.001f) ||
                            (Math.Abs(q.Depths[k] - qp.Depths[k]) > 0.001f))
                        {
                            lock (Stacks)
                            {
                                stack.FaultSide |= Grid3DFaultSide.JEND;
                                stackAtJp1.FaultSide |= Grid3DFaultSide.JSTART;
                            }
                            HasFaults = true;
                            break;
                        }
                    }
                }
            });
    }
    

    /// <summary>
    /// Sets fault sides from each pillar's own displacement flags instead of comparing depths; each
    /// iteration writes FaultSide only on its own column, so no lock is taken.
    /// </summary>
    public void CalculateFaultsFromPillars()
    {
        Parallel.For(0, NJ * NI, CalculateStackFaultsFromPillars);
    }

    /// <summary>
    /// Computes per-cell centre depth and volume and registers them as the depth and volume
    /// properties; Stacks must already hold NI*NJ columns. Columns with undefined geometry get
    /// Values.UndefinedFloat for both.
    /// </summary>
    public void CreateDefaultProperties()
    {
        var valuesDepth = new float[NI * NJ * NK];
        var valuesVolume = new float[NI * NJ * NK];

        // Rows of j run in parallel, and each writes only cells in its own row, so the arrays need
        // no locking.
        Parallel.For(0, NJ, j =>
        {
            for (var k = 0; k < NK; k++)
            {
                // Offset of layer k, giving cellIndex = k*NI*NJ + j*NI + i, the same layout as
                // GetIndex.
                var z = k * (NI * NJ);

                for (var i = 0; i < NI; i++)
                {
                    var cellIndex = z + j * NI + i;
                    var stackIndex = j * NI + i;

                    var stack = Stacks[stackIndex];

                    if (stack.IsUndefined())
                    {
                        valuesDepth[cellIndex] = Values.UndefinedFloat;
                        valuesVolume[cellIndex] = Values.UndefinedFloat;
                    }
                    else
                    {
                        //DEPTH
                        {
                            var pillar0 = stack.Pillar0; //P0 (X+, Y+) NE Pillar
                            var zA = pillar0.GetDepth(k, PillarDirection.NE);
                            var zB = pillar0.GetDepth(k + 1, PillarDirection.NE);
                            // Depth is the midpoint of the NE corner's top and bottom, e.g. 1000
                            // and 1010 give 1005; the other three corners are not used.
                            valuesDepth[cellIndex] = (zB + zA) * 0.5f;
                        }

                        //VOLUME
                        {
                            var pillar0 = stack.Pillar0; //P0 (X+, Y+) NE Pillar
                            var pillar1 = stack.Pillar1; //P1 (X+, Y-) NW Pillar
                            var pillar2 = stack.Pillar2; //P2 (X-, Y+) SE Pillar
                            var pillar3 = stack.Pillar3; //P3 (X-, Y-) SW Pillar

                            var zA = pillar0.GetDepth(k, PillarDirection.NE);
                            var zB = pillar1.GetDepth(k, PillarDirection.NW);
                            var zC = pillar2.GetDepth(k, PillarDirection.SE);
                            var zD = pillar3.GetDepth(k, PillarDirection.SW);

                            var zAp1 = pillar0.GetDepth(k + 1, PillarDirection.NE);
                            var zBp1 = pillar1.GetDepth(k + 1, PillarDirection.NW);
                            var zCp1 = pillar2.GetDepth(k + 1, PillarDirection.SE);
                            var zDp1 = pillar3.GetDepth(k + 1, PillarDirection.SW);

                            //average Z
                            var sumZ = zAp1 + zBp1 + zCp1 + zDp1 - (zA + zB + zC + zD);
                            // Mean thickness over the four corners: thicknesses of 10, 10, 12 and
                            // 8 sum to 40 and average 10.
                            var averageZ = sumZ * 0.25f;

                            //X Y lengths
                            var pillarNE = pillar0.LocationTop;
                            var pillarNW = pillar1.LocationTop;
                            var pillarSE = pillar2.LocationTop;

                            // Plan size comes from the top locations of three pillars only, so the
                            // volume is a box of lenX × lenY × mean thickness, e.g. 50 × 50 × 10 =
                            // 25000; pillar positions at depth do not affect it.
                            var lenX = Math.Abs(pillarNW.x - pillarNE.x);
                            var lenY = Math.Abs(pillarSE.y - pillarNE.y);

                            valuesVolume[cellIndex] = lenX * lenY * averageZ;
                        }
                    }
                }
            }
        });

        // Both properties get fresh ids, and the names are what EnsureActnumAsync and the filters
        // look them up by.
        var depthAccessor = new ValuesPropertyAccessor(valuesDepth);
        var volumeAccessor = new ValuesPropertyAccessor(valuesVolume);
        AddProperty(
            new Property(ItemId.NewItemId(), accessor: depthAccessor, propertyTemplate: JewelPropertyTemplate.Depth) {
                Name = DepthPropertyName
            });
        AddProperty(new Property(ItemId.NewItemId(), accessor: volumeAccessor, propertyTemplate: JewelPropertyTemplate.Volume) 
                    { Name = VolumePropertyName});
    }


    /// <summary>
    /// Creates the property whose accessor UpdateActiveGridProperty replaces on each
    /// GetPropertyValues call for a mesh type, so it has to exist before those calls.
    /// </summary>
    public void CreateTestGridHelperProperty()
    {
        var noneAccessor = new EmptyPropertyAccessor();
        HelperProperty = new Property(ItemId.NewItemId(), noneAccessor, JewelPropertyTemplate.Undefined)
        {
            Name = HelperPropertyName
        };
    }

    /// <summary>
    /// Expands the full property's values onto a mesh index list, writing four consecutive copies
    /// of each value, so the result has 4 × indexes.Count entries. For example, indexes [5, 9] with
    /// values 2.0 and 3.5 give [2, 2, 2, 2, 3.5, 3.5, 3.5, 3.5]. The result becomes
    /// subsetProperty's accessor and keeps the full property's statistics, so value ranges match
    /// the whole grid.
    /// </summary>
    private async Task<float[]> UpdateActiveGridProperty(List<int> indexes,
        IProperty subsetProperty,
        IProperty fullProperty,
        CancellationToken token)
    {
        var newValues = new List<float>();

        try
        {
            var fullValues = await fullProperty.Accessor.GetValues();
            var mapper = new DiscretePropertyColorsetMapper();

            if (token.IsCancellationRequested)
            {
                // Cancellation after the fetch returns null rather than an empty array.
                return default;
            }

            foreach (var index in indexes)
            {
                //given a discrete property in a continuous range -> nearest value-post-mapping based on value
                //given a continuous property in a continuous range -> no changes
                var value = fullValues[index];

                if (fullProperty.IsDiscrete)
                {
                    // Discrete values are replaced by their colour-set index from the mapper;
                    // continuous values pass through unchanged.
                    value = mapper.GetDiscretePropertyValueIndex(fullProperty, value);
                }

                newValues.Add(value);
                newValues.Add(value);
                newValues.Add(value);
                newValues.Add(value);
            }

            subsetProperty.Accessor = new ValuesPropertyAccessor(newValues, fullProperty.Accessor.Statistics);
        }
        catch (Exception e)
        {
            // Errors during a cancelled run are logged as warnings, otherwise as errors; either
            // way the values gathered before the failure are returned.
            if (token.IsCancellationRequested)
            {
                DebugTools.LogWarning(e);
            }
            else
            {
                DebugTools.LogError("failed grid property update: " + e);
            }
        }


        return newValues.ToArray();
    }

    /// <summary>
    /// Chooses the index list of the requested mesh view; any other mesh type returns the
    /// property's full value array without expansion.
    /// </summary>
    public async Task<float[]> GetPropertyValues(IProperty property, GridMeshType meshType,
        CancellationToken token = default)
    {
        switch (meshType)
        {
            case GridMeshType.FULL:
                return await GetPropertyValues(Mesh.FullMeshResult.Indexes, property, token);
            case GridMeshType.ISLICE:
                return await GetPropertyValues(Mesh.ISliceMeshResult.Indexes, property, token);
            case GridMeshType.JSLICE:
                return await GetPropertyValues(Mesh.JSliceMeshResult.Indexes, property, token);
            case GridMeshType.KSLICE:
                return await GetPropertyValues(Mesh.KSliceMeshResult.Indexes, property, token);
            case GridMeshType.IFENCE:
                return await GetPropertyValues(Mesh.IFenceMeshResult.Indexes, property, token);
            case GridMeshType.JFENCE:
                return await GetPropertyValues(Mesh.JFenceMeshResult.Indexes, property, token);
            case GridMeshType.FAULTS:
                return await GetPropertyValues(Mesh.FaultMeshResult.Indexes, property, token);
            default:
                return await property.Accessor.GetValues();
        }
    }

    private async Task<float[]> GetPropertyValues(List<int> indexes,
        IProperty property,
        CancellationToken token = default)
    {
        // A null property, or a view with no index list, yields an empty array.
        if ((property == null) || (indexes == null))
        {
            return new float[0];
        }

        return await UpdateActiveGridProperty(indexes, HelperProperty, property, token);
    }

    /// <summary>
    /// Actnums always applies, and each enabled filter narrows it further; the four branches amount
    /// to Actnums AND the property filter if it is on AND the grid filter if it is on.
    /// </summary>
    public bool IsValidCell(int cellIndex)
    {
        if (UsePropertyFilter && Mesh.Filter.UseFilter)
        {
            return Actnums[cellIndex] && m_propertyFilter[cellIndex] && Mesh.Filter.GridFilter[cellIndex];
        }

        if (UsePropertyFilter && !Mesh.Filter.UseFilter)
        {
            return Actnums[cellIndex] && m_propertyFilter[cellIndex];
        }

        if (!UsePropertyFilter && Mesh.Filter.UseFilter)
        {
            return Actnums[cellIndex] && Mesh.Filter.GridFilter[cellIndex];
        }

        return Actnums[cellIndex];
    }

    /// <summary>
    /// Row-major in i, then j, then k: with NI = 10 and NJ = 20, cell (3, 4, 2) is 200 × 2 + 10 × 4
    /// + 3 = 443.
    /// </summary>
    public int GetIndex(int i, int j, int k)
    {
        return NI * NJ * k + NI * j + i;
    }

    /// <summary>
    /// Builds one task for each filtered name that matches a property; each task stores its values
    /// in the shared concurrent dictionary and skips empty arrays. Names with no matching property
    /// get no task.
    /// </summary>
    private Task[] CreateUpdateGridFilterTasks(ConcurrentDictionary<string, float[]> propertyValues)
    {
        var tasks = new List<Task>();

        foreach (var propertyName in Mesh.Filter.PropertyFilters.Keys)
        {
            var property = Properties.FirstOrDefault(x => x.Name == propertyName);

            if (property != null)
            {
                tasks.Add(Task.Run(async () =>
                {
                    var values = (await property.Accessor.GetValues());

                    if (values.Length == 0)
                    {
                        return;
                    }

                    propertyValues[propertyName] = values;
                }));
            }
        }

        return tasks.ToArray();
    }

    public Task CacheAync()
    {
        return Mesh.CacheMeshes();
    }

    /// <summary>
    /// Maps each pillar's displacement flags to the side of this column they affect and ORs them
    /// into FaultSide; this method only adds flags, so repeated calls accumulate.
    /// </summary>
    private void CalculateStackFaultsFromPillars(int stackIndex)
    {
        var stack = Stacks[stackIndex];

        var pillar0 = stack.Pillar0; //P0 (X+, Y+) NE
        var pillar1 = stack.Pillar1; //P1 (X+, Y-) NW Pillar
        var pillar2 = stack.Pillar2; //P2 (X-, Y+) SE Pillar
        var pillar3 = stack.Pillar3; //P3 (X-, Y-) SW Pillar

        //faults on P0
        var direction = pillar0.DisplacementDirection;
        if (direction.HasFlag(FaultDirection.NORTH))
        {
            stack.FaultSide |= Grid3DFaultSide.ISTART;
            HasFaults = true;
        }

        if (direction.HasFlag(FaultDirection.EAST))
        {
            stack.FaultSide |= Grid3DFaultSide.JSTART;
            HasFaults = true;
        }

        //faults on P1
        direction = pillar1.DisplacementDirection;
        if (direction.HasFlag(FaultDirection.WEST))
        {
            stack.FaultSide |= Grid3DFaultSide.JSTART;
            HasFaults = true;
        }

        if (direction.HasFlag(FaultDirection.NORTH))
        {
            stack.FaultSide |= Grid3DFaultSide.IEND;
            HasFaults = true;
        }

        //faults on P2
        direction = pillar2.DisplacementDirection;
        if (direction.HasFlag(FaultDirection.SOUTH))
        {
            stack.FaultSide |= Grid3DFaultSide.ISTART;
            HasFaults = true;
        }

        if (direction.HasFlag(FaultDirection.EAST))
        {
            stack.FaultSide |= Grid3DFaultSide.JEND;
            HasFaults = true;
        }

        //faults on P3
        direction = pillar3.DisplacementDirection;
        if (direction.HasFlag(FaultDirection.SOUTH))
        {
            stack.FaultSide |= Grid3DFaultSide.IEND;
            HasFaults = true;
        }

        if (direction.HasFlag(FaultDirection.WEST))
        {
            stack.FaultSide |= Grid3DFaultSide.JEND;
            HasFaults = true;
        }
    }
}
