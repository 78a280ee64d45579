/*
 * Keeps a surface item in one of three forms (a triangle mesh, a set of polylines or a point set)
 * and builds the triangles that are drawn into Trimesh. Initialize records the form and then fills
 * Trimesh: polylines become filled polygons, and points become small cubes of eight vertices and
 * twelve triangles. When Triangulate is set, Trimesh is then cleared and rebuilt by stitching
 * neighbouring polylines into strips. Resizing and property expansion address Trimesh in blocks of
 * eight vertices in point order, so they depend on that cube layout. Textured meshes are stored
 * apart as numbered parts, which take precedence in the counts and stop the depth property from
 * being generated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Talneto.LanraTix.Geology.Core.Logic;
using UnityEngine;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects.Accessors;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Unity.Mathematics;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    /// <summary>
    /// Subclasses may override Map and DoSortPolylinesAndNodes; the base versions do nothing and
    /// keep polylines in input order.
    /// </summary>
    public abstract class Surface : ItemWithProperties, ISurface
    {
        public string TextureId { get; set; }

        public bool IsEditable { get; set; }
        /// <summary>
        /// Set only through Initialize; it decides which geometry the counts, the depth property
        /// and GetPropertyValues read.
        /// </summary>
        public Representation Representation { get; private set; }
        public GeologicalType SurfaceType { get; set; }
        /// <summary>
        /// Read only inside Initialize, so it must be set before Initialize is called to have any
        /// effect.
        /// </summary>
        public bool Triangulate { get; set; }
        public bool HasTrimeshParts => TrimeshParts.Count > 0;

        public virtual void Map(IProject project)
        {
        }

        /// <summary>
        /// Trimesh is the drawn mesh for every representation, while PolylineSet and PointSet hold
        /// the source geometry it is built from.
        /// </summary>
        public Trimesh Trimesh { get; } = new();
        public PolylineSet PolylineSet { get; } = new();
        public PointSet PointSet { get; } = new();
        // textured trimesh
        public Dictionary<int, TrimeshPart> TrimeshParts { get; } = new();
        public Dictionary<int, RepositoryObjectAccessor> Textures { get; } = new();
        public Dictionary<int, Texture2D> Texture2Ds { get; } = new();

        protected Surface(ItemId id) : base(id)
        {
            Color = Color.CYAN;
        }

        public override List<IInformationItem> GetInformation()
        {
            List<IInformationItem> informationItems = base.GetInformation();

            // A representation outside the three cases adds nothing beyond the base information.
            switch (Representation)
            {
                case Representation.TRIMESH:
                    informationItems.Add(new InformationItemText() { Name = "Triangles", Text = GetTriangleCount().ToString() });
                    informationItems.Add(new InformationItemText() { Name = "Nodes", Text = GetVerticesCount().ToString() });
                    break;
                case Representation.POLYLINESET:
                    informationItems.Add(new InformationItemText() { Name = "Polylines", Text = PolylineSet.PolyLines.Count().ToString() });
                    informationItems.Add(new InformationItemText() { Name = "Nodes", Text = PolylineSet.Vertices.Count().ToString() });

                    // The triangle count is shown for polylines only once polygon fill or
                    // triangulation has put vertices into Trimesh.
                    if (Trimesh.Vertices != null && Trimesh.Vertices.Count() > 0)
                    {
                        informationItems.Add(new InformationItemText() { Name = "Triangles", Text = GetTriangleCount().ToString() });
                    }
                    break;
                case Representation.POINTSET:
                    informationItems.Add(new InformationItemText() { Name = "Points", Text = PointSet.Points.Length.ToString()});
                    break;
            }

            return informationItems;
        }

        private int GetVerticesCount()
        {
            // Textured parts replace Trimesh as the source of counts whenever any part exists.
            if (HasTrimeshParts)
            {
                return TrimeshParts.Values.Sum(part => part.VertexCount);
            }

            return Trimesh.Vertices.Count();
        }

        private int GetTriangleCount()
        {
            if (HasTrimeshParts)
            {
                return TrimeshParts.Values.Sum(part => part.TriangleCount);
            }

            // Triangles is a flat index list with three entries per triangle, so 12 entries give 4
            // triangles.
            return Trimesh.Triangles.Count() / 3;
        }

        public int AddVertex(double x, double y, double z)
        {
            return Trimesh.AddVertex(x, y, z);
        }

        public void AddVertex(Vector3 location)
        {
            Trimesh.AddVertex(location);
        }

        public void AddTriangle(int id1, int id2, int id3)
        {
            Trimesh.AddTriangle(id1, id2, id3);
        }

        public Polyline AddPolyLine(int slice, int index, int id)
        {
            return PolylineSet.AddPolyLine(slice, index, id);
        }

        public bool AddPolyLineNode(Polyline polyline, Vector3 location)
        {
            return PolylineSet.AddPolyLineNode(polyline, location);
        }

        public bool RemovePolyLineNode(int slice, int index, int id, Vector3 location)
        {
            return PolylineSet.RemovePolyLineNode(slice, index, id, location);
        }

        public bool EnsureValidSlice(int slice)
        {
            return PolylineSet.EnsureValidSlice(slice);
        }

        public Polyline EnsurePolyline(int slice, int index, int id)
        {
            return PolylineSet.EnsurePolyline(slice, index, id);
        }
        
        /// <summary>
        /// Slots are laid out as a grid with one row of maxPointsPerPl slots per polyline, so a
        /// neighbour on the next polyline is always maxPointsPerPl slots ahead. Example: lines of 3
        /// and 2 points with max 3 give slots 0,1,2 and 3,4 and master ids 0 to 4. Step 0 adds
        /// (0,1,3) and (1,4,3). Step 1 clamps to (1,2,4) and drops the second triangle because v4
        /// equals v3, so the shorter line closes as a fan.
        /// </summary>
        protected void DoTriangulate()
        {
            // Clearing comes first, so anything built by Initialize is discarded even when there
            // is too little to stitch.
            Trimesh.Clear();

            Polyline[] sorted = SortPolylinesAndNodes(PolylineSet.PolyLines);
            
            // With fewer than two polylines there is no pair to join, and Trimesh stays empty.
            if (sorted.Length <= 1)
            {
                return;
            }
            
            int numPolylines = sorted.Length;
            // The appended 0 keeps Max from throwing on an empty sequence.
            int maxPointsPerPl = sorted.Select(pl => pl.Points.Count).Concat(new[] { 0 }).Max();
            
            Dictionary<int, int> indexToPlIndex = new();
            Dictionary<int,int> idxToLastPoints = new();
            Dictionary<int, int> indexToMasterId = new();
            // Vertices are appended in slot order with no gaps, so masterId maps a grid slot to
            // the actual vertex index in Trimesh.
            int masterId = 0;
            
            for (int plIndex = 0; plIndex < numPolylines; plIndex++)
            {
                var pl = sorted[plIndex];
                int numPoints = pl.Points.Count;
                
                idxToLastPoints[plIndex] = numPoints - 1;
                
                for (int i = 0; i < numPoints; i++)
                {
                    int gl = plIndex * maxPointsPerPl + i;
                    indexToPlIndex[gl] = plIndex;
                    indexToMasterId[gl] = masterId;
                    AddVertex(pl.Points[i].x, pl.Points[i].y, pl.Points[i].z);
                    masterId++;
                }
            }
            
            for( int plIndex = 0; plIndex < numPolylines - 1; plIndex++  )
            {
                for( int plPointIndex = 0; plPointIndex < maxPointsPerPl - 1; plPointIndex++  )
                {
                    // Clamping to the last point of each polyline lets a shorter line reuse its
                    // end vertex while the longer one continues.
                    int v1Index =  plIndex * maxPointsPerPl + Math.Min(plPointIndex, idxToLastPoints[plIndex]);
                    int v2Index =  plIndex * maxPointsPerPl + Math.Min(plPointIndex + 1,idxToLastPoints[plIndex]);
                    int v3Index = (plIndex + 1) * maxPointsPerPl + Math.Min(plPointIndex, idxToLastPoints[plIndex + 1]);
                    int v4Index = (plIndex + 1) * maxPointsPerPl + Math.Min(plPointIndex  + 1, idxToLastPoints[plIndex + 1]);
            
                    // Corners are used only when their slots exist in the grid.
                    if (indexToPlIndex.ContainsKey(v1Index) && indexToPlIndex.ContainsKey(v2Index) && indexToPlIndex.ContainsKey(v3Index))
                    {
                        // Skips triangles whose corners collapsed onto the same slot through
                        // clamping.
                        if (v1Index != v2Index && v2Index != v3Index)
                        {
                            AddTriangle(indexToMasterId[v1Index], indexToMasterId[v2Index],indexToMasterId[v3Index]);
                        }
                    }
                    
                    if (indexToPlIndex.ContainsKey(v2Index) && indexToPlIndex.ContainsKey(v4Index) && indexToPlIndex.ContainsKey(v3Index))
                    {
                        if (v2Index != v4Index && v4Index != v3Index)
                        {
                            AddTriangle(indexToMasterId[v2Index], indexToMasterId[v4Index],indexToMasterId[v3Index]);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Uses the first Area item in the project, or null when none exists, and does nothing if
        /// the polyline set has no vertex list.
        /// </summary>
        public void Interpolate(IProject project)
        {
            var pointSet = PolylineSet.Vertices;

            if (pointSet != null)
            {
                var area = project.Items.OfType<Platform.Core.Objects.Area>().FirstOrDefault();
                SurfaceCalculator.Interpolate(this, area, null, pointSet, 1.5f);
            }
        }

        /// <summary>
        /// Takes the x and y bounding box of every point and chooses the x direction only when the
        /// x extent is strictly larger. Example: an x span of 500 and a y span of 200 give true,
        /// and equal spans give false. With no points both deltas are -2e20, which also gives
        /// false.
        /// </summary>
        private Polyline[] SortPolylinesAndNodes(IEnumerable<Polyline> polylines)
        {
            double minX = 1e20, minY = 1e20, maxX = -1e20, maxY = -1e20;
            var polylinesList = polylines.ToList();

            foreach (var polyline in polylinesList)
            {
                foreach (var point in polyline.Points)
                {
                    minX = Math.Min(minX, point.x);
                    minY = Math.Min(minY, point.y);
                    maxX = Math.Max(maxX, point.x);
                    maxY = Math.Max(maxY, point.y);
                }
            }

            var deltaX = maxX - minX;
            var deltaY = maxY - minY;
            var xDirection = deltaX > deltaY;

            return DoSortPolylinesAndNodes(polylinesList, xDirection).ToArray();
        }

        /// <summary>
        /// The base version keeps input order and ignores the direction; subclasses can sort
        /// polylines and their nodes along it.
        /// </summary>
        protected virtual Polyline[] DoSortPolylinesAndNodes(IEnumerable<Polyline> polylines, bool xDirection)
        {
            return polylines.ToArray();
        }

        /// <summary>
        /// Does nothing if a property named Depth already exists or if textured parts exist.
        /// Otherwise it stores one z value per source vertex of the active form. For a point set
        /// that is one value per point, not per cube vertex, and GetPropertyValues widens these
        /// later.
        /// </summary>
        public void EnsureDepthProperty()
        {
            if (Properties.Any(x => x.Name == JewelPropertyTemplate.Depth.Name))
            {
                return;
            }

            if (HasTrimeshParts)
            {
                return;
            }
            
            ValuesPropertyAccessor accessor;
            List<float> z;
            switch (Representation)
            {
                case Representation.POINTSET:
                    z = PointSet.Points.Select(x => x.z).ToList();
                    break;
                case Representation.POLYLINESET:
                    z = PolylineSet.Vertices.Select(x => x.z).ToList();
                    break;
                case Representation.TRIMESH:
                    z = Trimesh.Vertices.Select(x => x.z).ToList();
                    break;
                default:
                    z = new List<float>();
                    break;
            }

            accessor = new ValuesPropertyAccessor(z);

            var depth = new Property(ItemId.NewItemId(), accessor, JewelPropertyTemplateMapper.ByName[JewelPropertyTemplate.Depth.Name])
            {
                Name = JewelPropertyTemplate.Depth.Name,
                Parent = this,
                Color = Color.GREEN,
                Template = JewelPropertyTemplate.Depth.Name,
                IsModelled = false
            };
            AddProperty(depth);
        }

        /// <summary>
        /// Discrete values are first replaced by their colour-set indices. Trimesh values pass
        /// through unchanged, while polyline and point-set values are checked against the cube
        /// layout.
        /// </summary>
        public override async Task<float[]> GetPropertyValues(IProperty property)
        {
            var values = await property.Accessor.GetValues();

            if (property.IsDiscrete)
            {
                var mapper = new DiscretePropertyColorsetMapper();
                values = mapper.GetIndexedDiscreteValues(property, values);
            }

            if (Representation == Representation.TRIMESH)
            {
                return values;
            }

            if (Representation == Representation.POLYLINESET)
            {
                return ValidatePolylineSetValues(values);
            }

            if (Representation == Representation.POINTSET)
            {
                return ValidatePointSetValues(values);
            }
            
            return values;
        }

        private float[] ValidatePolylineSetValues(float[] values)
        {
            var numPoints = 0;
            // Counts the points over all polylines, matching the per-point order in which cube
            // vertices would be laid out.
            foreach (var polyline in PolylineSet.PolyLines)
            {
                numPoints += polyline.Points.Count;
            }

            return ValidateValues(values, numPoints);
        }

        private float[] ValidatePointSetValues(float[] values)
        {
            return ValidateValues(values, PointSet.Points.Length);
        }

        /// <summary>
        /// Expands only when the mesh holds exactly 8 vertices per point, i.e. one cube per point
        /// from AddNode, and there is one value per point; otherwise the values pass through
        /// unchanged. Example: 3 values and 24 vertices give 24 values, 24 values stay 24.
        /// </summary>
        private float[] ValidateValues(float[] values, int count)
        {
            var newValues = new List<float>();
            
            if (Trimesh.Vertices.Count() == count * 8 && values.Length == count)
            {
                foreach (var value in values)
                {
                    newValues.Add(value);
                    newValues.Add(value);
                    newValues.Add(value);
                    
                    newValues.Add(value);
                    newValues.Add(value);
                    newValues.Add(value);
                    newValues.Add(value);
                    newValues.Add(value);
                }
            }
            else
            {
                return values;
            }

            return newValues.ToArray();
        }

        /// <summary>
        /// The representation is stored before any geometry is built, so the fill methods and the
        /// later triangulation see the new value.
        /// </summary>
        public void Initialize(Representation representation)
        {
            Representation = representation;

            switch (representation)
            {
                case Representation.POLYLINESET:
                    // Polylines are drawn as filled closed polygons rather than as cubes.
                    InitializePolygonFill();
                    break;
                case Representation.POINTSET:
                    InitializePointSet();
                    break;
                case Representation.TRIMESH:
                    break;
            }

            if (Triangulate)
            {
                DoTriangulate();
            }
        }
        
        /// <summary>
        /// Only point sets have node geometry to resize; the other forms are left unchanged.
        /// </summary>
        public void UpdatePointSizes(float pointSizeFactor, float verticalScalingFactor)
        {
            switch (Representation)
            {
                case Representation.TRIMESH:
                    break;
                case Representation.POLYLINESET:
                    break;
                case Representation.POINTSET:
                    UpdatePointSet(pointSizeFactor, verticalScalingFactor);
                    break;
            }
        }

        private void InitializePolylineSet()
        {
            var offset = GetNodeSize();

            var id = 0;
            foreach (var polyline in PolylineSet.PolyLines)
            {
                foreach (var point in polyline.Points)
                {
                    id = AddNode(point, offset, id);
                }
            }
        }

        public void InitializePointSet()
        {
            var offset = GetNodeSize();

            var id = 0;
            foreach (var point in PointSet.Points)
            {
                id = AddNode(point, offset, id);
            }
        }

        /// <summary>
        /// Writes the cube's eight corners, 0 to 3 at z minus offset and 4 to 7 at z plus offset,
        /// then adds twelve triangles, two per face, indexed from id. The return value is id plus
        /// 8, where the next cube starts. The indices are correct only if id equals the current
        /// vertex count of Trimesh, which holds when filling starts at 0 on an empty mesh.
        /// </summary>
        private int AddNode(Vector3 point, float offset, int id)
        {
            Trimesh.AddVertex(new Vector3(point.x - offset, point.y - offset, point.z - offset)); // 0
            Trimesh.AddVertex(new Vector3(point.x - offset, point.y + offset, point.z - offset)); // 1
            Trimesh.AddVertex(new Vector3(point.x + offset, point.y + offset, point.z - offset)); // 2
            Trimesh.AddVertex(new Vector3(point.x + offset, point.y - offset, point.z - offset)); // 3

            Trimesh.AddVertex(new Vector3(point.x - offset, point.y - offset, point.z + offset)); // 4
            Trimesh.AddVertex(new Vector3(point.x - offset, point.y + offset, point.z + offset)); // 5
            Trimesh.AddVertex(new Vector3(point.x + offset, point.y + offset, point.z + offset)); // 6
            Trimesh.AddVertex(new Vector3(point.x + offset, point.y - offset, point.z + offset)); // 7

            Trimesh.AddTriangle(id, id + 1, id + 2);
            Trimesh.AddTriangle(id, id + 2, id + 3);
            Trimesh.AddTriangle(id, id + 3, id + 4);
            Trimesh.AddTriangle(id + 4, id + 3, id + 7);
            Trimesh.AddTriangle(id, id + 5, id + 1);
            Trimesh.AddTriangle(id, id + 4, id + 5);
            Trimesh.AddTriangle(id + 1, id + 6, id + 2);
            Trimesh.AddTriangle(id + 1, id + 5, id + 6);
            Trimesh.AddTriangle(id + 3, id + 2, id + 7);
            Trimesh.AddTriangle(id + 2, id + 6, id + 7);
            Trimesh.AddTriangle(id + 4, id + 7, id + 5);
            Trimesh.AddTriangle(id + 7, id + 6, id + 5);

            return id + 8;
        }

        /// <summary>
        /// Overwrites an existing cube in place, in the same corner order as AddNode, so its
        /// triangles stay valid. Only the z half-extent is divided by verticalScalingFactor: with
        /// offset 2 and factor 4, x and y span ±2 but z spans ±0.5. The return value is the index
        /// of the next cube.
        /// </summary>
        private int UpdateNode(int index, Vector3 point, float offset, float verticalScalingFactor = 1.0f)
        {
            var newOffset = offset / verticalScalingFactor;
            Trimesh.VertexList[index++] = new Vector3(point.x - offset, point.y - offset, point.z - newOffset); // 0
            Trimesh.VertexList[index++] = new Vector3(point.x - offset, point.y + offset, point.z - newOffset); // 1
            Trimesh.VertexList[index++] = new Vector3(point.x + offset, point.y + offset, point.z - newOffset); // 2
            Trimesh.VertexList[index++] = new Vector3(point.x + offset, point.y - offset, point.z - newOffset); // 3

            Trimesh.VertexList[index++] = new Vector3(point.x - offset, point.y - offset, point.z + newOffset); // 4
            Trimesh.VertexList[index++] = new Vector3(point.x - offset, point.y + offset, point.z + newOffset); // 5
            Trimesh.VertexList[index++] = new Vector3(point.x + offset, point.y + offset, point.z + newOffset); // 6
            Trimesh.VertexList[index++] = new Vector3(point.x + offset, point.y - offset, point.z + newOffset); // 7
        
            return index;
        }

        private void UpdatePointSet(float pointSizeFactor, float verticalScalingFactor)
        {
            // The base node size is scaled by pointSizeFactor; the loop walks points in the same
            // order InitializePointSet used so each index lands on its own cube.
            var offset = GetNodeSize() * pointSizeFactor;

            var index = 0;
            foreach (var point in PointSet.Points)
            {
                index = UpdateNode(index, point, offset, verticalScalingFactor);
            }
        }

        private void UpdatePolylineSet(float pointSizeFactor)
        {
            var offset = GetNodeSize() * pointSizeFactor;

            var index = 0;
            foreach (var polyline in PolylineSet.PolyLines)
            {
                foreach (var point in polyline.Points)
                {
                    index = UpdateNode(index, point, offset);
                }
            }
        }

        /// <summary>
        /// Takes the length of the x and y scale factors divided by 1000 and caps it at 10.
        /// Example: scales 3000 and 4000 give 5, and scales 30000 and 40000 give 50, which is
        /// capped to 10.
        /// </summary>
        private float GetNodeSize()
        {
            var scalingService = ServiceContainer.Instance.GetService<IScalingService>();
            var xScale = scalingService.ScaleFactorX;
            var yScale = scalingService.ScaleFactorY;
            
            var scale = (float)Math.Sqrt(xScale * xScale + yScale * yScale);
            return Mathf.Min(10, (scale/ 1000.0f));
        }
        
        /// <summary>
        /// Depth is always taken from Trimesh vertices, whatever the representation. A missing
        /// Depth property is created first, and the accessor is replaced either way so an existing
        /// property picks up the current z values.
        /// </summary>
        public void UpdateCreateProperty()
        {
            var z = Trimesh.Vertices.Select(value => value.z).ToList();
            var depth = Properties.FirstOrDefault(x => x.Name == JewelPropertyTemplate.Depth.Name);

            if (depth == null)
            {
                depth = new Property(ItemId.NewItemId(), new ValuesPropertyAccessor(z), JewelPropertyTemplate.Depth)
                {
                    Name = JewelPropertyTemplate.Depth.Name,
                };
                AddProperty(depth);
            }

            depth.Accessor = new ValuesPropertyAccessor(z);
        }
        
        /// <summary>
        /// Stores the part under key i, replacing any part already there. Each UV is wrapped with
        /// the C# remainder, which keeps the sign, so 1.25 becomes 0.25 and -0.25 stays -0.25. The
        /// triangle count is the index count divided by three.
        /// </summary>
        public void AddTrimeshPart(int i, ReadOnlySpan<Vector3> verticesPart, ReadOnlySpan<int> trianglesPart, ReadOnlySpan<float2> uvs, Color color)
        {
            var trimesh = new Trimesh();
            trimesh.SetFromSpans(verticesPart, trianglesPart);

            var uvArray = new Vector2[uvs.Length];
            for (var j = 0; j < uvs.Length; j++)
            {
                uvArray[j] = new Vector2(uvs[j].x % 1.0f, uvs[j].y % 1.0f);
            }

            TrimeshParts[i] = new TrimeshPart
            {
                Trimesh = trimesh,
                TextureId = i,
                Uvs = uvArray,
                Color = color,
                VertexCount = verticesPart.Length,
                TriangleCount = (trianglesPart.Length / 3)
            };
        }

        /// <summary>
        /// One random offset in [-1, 1) is drawn per call and added to the z of every fill vertex
        /// of every polyline.
        /// </summary>
        public void InitializePolygonFill()
        {
            double depthOffset = 2.0 * new System.Random().NextDouble() - 1.0;
            
            foreach (var polyline in PolylineSet.PolyLines)
            {
                // Duplicate removal changes the polyline itself before it is checked for closure;
                // polylines that are not closed are not filled.
                polyline.RemoveDuplicates();
                
                if (polyline.CheckIfClosed())
                {
                    if (polyline.IsConvex())
                    {
                        TriangulateConvexPolyline(polyline, depthOffset);
                    }
                    else
                    {
                        TriangulateConcavePolyline(polyline, depthOffset);
                    }
                }
            }
        }
        
        /// <summary>
        /// Fans out from the first point, so n points give n - 2 triangles. Example: five points
        /// give (b,b+1,b+2), (b,b+2,b+3) and (b,b+3,b+4), where b is the vertex count before the
        /// new points are appended. Polygons with fewer than three points add nothing.
        /// </summary>
        public void TriangulateConvexPolyline(Polyline pl, double depthOffset)
        {
            Vector3[] verticesArray = pl.Points.ToArray();
            int n = verticesArray.Length;

            if (n < 3)
            {
                return;
            }

            int base_index = Trimesh.Vertices != null ? Trimesh.Vertices.Count() : 0;
            
            for (int i = 0; i < n; ++i)
            {
                Trimesh.AddVertex(verticesArray[i].x, verticesArray[i].y, verticesArray[i].z + depthOffset);
            }

            for (int i = 1; i < n - 1; ++i)
            {
                Trimesh.AddTriangle(base_index, base_index + i, base_index + i + 1);
            }
        }
        
        public void TriangulateConcavePolyline(Polyline pl, double depthOffset)
        {
            Vector3[] verticesArray = pl.Points.ToArray();
            int n = verticesArray.Length;

            if (n < 3)
            {
                return;
            }

            // Only x and y go to Earcut, so the polygon is tessellated in plan view and z is
            // ignored.
            var input = new List<double>(n * 2);
            for (int i = 0; i < n; ++i)
            {
                input.Add(verticesArray[i].x);
                input.Add(verticesArray[i].y);
            }

            var holes = new List<int>();
            // The empty hole list treats the polyline as a single outer ring.
            var indices = Earcut.Tessellate(input, holes);
            // The returned indices count from the first input point, so they are shifted by the
            // vertex count taken before this polygon's vertices are appended.
            int base_index = Trimesh.Vertices != null ? Trimesh.Vertices.Count() : 0;

            for (int i = 0; i < n; ++i)
            {
                Trimesh.AddVertex(verticesArray[i].x, verticesArray[i].y, verticesArray[i].z + depthOffset);
            }
            
            for (int i = 0; i < indices.Count; i += 3)
            {
                Trimesh.AddTriangle(base_index + indices[i], base_index + indices[i + 1], base_index + indices[i + 2]);
            }
        }
    }
    
    /// <summary>
    /// One textured piece of a surface; its counts are stored separately so they stay available
    /// after ReleaseSourceData has dropped the mesh and UV arrays.
    /// </summary>
    public class TrimeshPart
    {
        public Trimesh Trimesh { get; set; }
        public int TextureId { get; set; }
        public Vector2[] Uvs { get; set; }
        public Color Color { get; set; } 
        public int VertexCount { get; set; }
        public int TriangleCount { get; set; }
        public UnityEngine.Mesh Mesh { get; set; }     
        public void ReleaseSourceData()
        {
            Trimesh = null;
            Uvs = null;
        }
    }
}
