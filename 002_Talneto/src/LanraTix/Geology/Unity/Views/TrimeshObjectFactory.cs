/*
 * Builds Unity meshes from Trimesh vertex and triangle lists. Each public shape method first
 * generates a Trimesh for a primitive: a sphere marker, a box, an ellipse or circle disc, a
 * fan-filled outline, or a vertical wall along a polyline. It then passes that Trimesh to
 * CreateTrimesh. CreateTrimesh copies it into a Mesh through NativeArrayMeshCopy and recalculates
 * normals, tangents and bounds. The mapping and scaling services are supplied through the
 * constructor and kept in protected fields.
 */
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Data;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Geology.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Android;

namespace Talneto.LanraTix.Geology.Unity.Views
{
    public class TrimeshObjectFactory : Services.Interfaces.ITrimeshFactory
    {

        protected IMappingService m_mappingService;
        protected IScalingService m_scalingService;

        public TrimeshObjectFactory(IMappingService mappingService, IScalingService scalingService)
        {
            m_mappingService = mappingService;
            m_scalingService = scalingService;
        }

        /// <summary>
        /// The mesh is allocated at the exact vertex and triangle counts and filled, and only then
        /// is the token checked. A cancellation therefore discards the finished copy and returns
        /// null, so callers that pass a token must handle null.
        /// </summary>
        public async Task<Mesh> CreateTrimesh(Trimesh trimesh, bool worldScaling = true, CancellationToken cancellationToken = default)
        {

            var mesh = NativeArrayMeshCopy.CreateMesh(

                trimesh.Vertices.Count(), trimesh.Triangles.Count()
                );

            await NativeArrayMeshCopy.FillMesh(mesh, trimesh.Vertices, trimesh.Triangles);

            if (cancellationToken.IsCancellationRequested)
            {
                return null;
            };

            // Normals are recalculated before tangents because Unity derives tangents from
            // normals. Bounds are refreshed so that culling uses the new vertex extents.
            mesh.RecalculateNormals();
            mesh.RecalculateTangents();
            mesh.RecalculateBounds();

            return mesh;
        }

        public async Task<Mesh> CreatePoint()
        {
            // This builds a sphere of radius 20 as a point marker. No token is passed, so
            // cancellation never makes the result null.
            var trimesh = CreatePointMesh(20);
            return await CreateTrimesh(trimesh, false);
        }

        /// <summary>
        /// The arguments are half extents: halfwidth 2 and halfheight 1 give a box 4 wide and 2
        /// high, with the thickness split evenly around z = 0.
        /// </summary>
        public async Task<Mesh> CreateRectangular(float halfwidth, float halfheight, float thickness)
        {
            var trimesh = CreateRectangularTriMesh(halfwidth, halfheight, thickness);
            return await CreateTrimesh(trimesh, false);
        }

        public async Task<Mesh> CreateCircular(float radius, float thickness)
        {
            var trimesh = CreateCircularTriMesh(radius, thickness);
            return await CreateTrimesh(trimesh, false);
        }

        public async Task<Mesh> CreateElliptical(float semimajor, float semiminor, float thickness)
        {
            var trimesh = CreateEllipticalTriMesh(semimajor, semiminor, thickness);
            return await CreateTrimesh(trimesh, false);
        }

        public async Task<Mesh> CreateIrregular(System.Collections.Generic.IEnumerable<Vector3> vertices)
        {
            var trimesh = CreateIrregularTriMesh(vertices.ToArray());
            return await CreateTrimesh(trimesh, false);
        }

        /// <summary>
        /// The wall spans zmin to zmax at every input point, so the z values of the input points
        /// are ignored.
        /// </summary>
        public async Task<Mesh> CreateVerticalPlane(System.Collections.Generic.IEnumerable<Vector3> vertices, float zmin, float zmax)
        {
            var trimesh = CreateVerticalPlaneTriMesh(zmin, zmax, vertices.ToArray());
            return await CreateTrimesh(trimesh, true); ;
        }

        #region PrimitiveMeshes
        /// <summary>
        /// Builds a latitude-longitude sphere with 21 rings from the +z pole (i = 0) to the -z pole
        /// (i = 20), each holding 21 vertices. That gives 441 vertices and 20 × 20 × 2 = 800
        /// triangles.
        /// </summary>
        private Trimesh CreatePointMesh(float radius)
        {
            Trimesh trimesh = new Trimesh();
            int sectorCount = 20;
            int stackCount = 20;

            // Because j runs to sectorCount inclusive, the last vertex of each ring repeats the
            // first (angle 2π matches 0), which closes the ring without wrapping indices. At i = 0
            // and i = stackCount the sine is 0, so the whole ring collapses onto a pole.
            for (int i = 0; i <= stackCount; ++i)
            {
                for (int j = 0; j <= sectorCount; ++j)
                {
                    var vx = Mathf.Sin(Mathf.PI * i / (stackCount)) * Mathf.Cos(2 * Mathf.PI * j / (sectorCount));
                    var vy = Mathf.Sin(Mathf.PI * i / (stackCount)) * Mathf.Sin(2 * Mathf.PI * j / sectorCount);
                    var vz = Mathf.Cos(Mathf.PI * i / stackCount);
                    Vector3 vertex = new Vector3(vx * radius, vy * radius, vz * radius);
                    trimesh.AddVertex(vertex);
                }
            }
            for (int i = 0; i < (stackCount); ++i)
            {
                for (int j = 0; j < (sectorCount); ++j)
                {
                    // Rows are stackCount + 1 = 21 vertices apart. For i = 1, j = 0 the quad
                    // corners are fc = 21, sc = 22, ft = 42 and st = 43, and the quad is split
                    // into two triangles.
                    var fc = i * (stackCount + 1) + j;
                    var sc = i * (stackCount + 1) + j + 1;
                    var ft = ((i + 1) * (stackCount + 1) + j);
                    var st = ((i + 1) * (stackCount + 1) + j + 1);

                    trimesh.AddTriangle(fc, ft, st);
                    trimesh.AddTriangle(fc, st, sc);
                }
            }
            return trimesh;
        }

        /// <summary>
        /// Corners 0 to 3 lie at z = -thickness / 2 in the order (-x,-y), (-x,+y), (+x,+y),
        /// (+x,-y), and corners 4 to 7 repeat that order at +thickness / 2.
        /// </summary>
        private Trimesh CreateRectangularTriMesh(float width, float height, float thickness)
        {
            // Implementation for creating a rectangular tri-mesh
            // Return a Trimesh object
            Trimesh trimesh = new Trimesh();

            int index = 0;
            // Define vertices of the cuboid
            trimesh.AddVertex(new Vector3(-width, -height, -thickness / 2));
            trimesh.AddVertex(new Vector3(-width, height, -thickness / 2));
            trimesh.AddVertex(new Vector3(width, height, -thickness / 2));
            trimesh.AddVertex(new Vector3(width, -height, -thickness / 2));
            trimesh.AddVertex(new Vector3(-width, -height, thickness / 2));
            trimesh.AddVertex(new Vector3(-width, height, thickness / 2));
            trimesh.AddVertex(new Vector3(width, height, thickness / 2));
            trimesh.AddVertex(new Vector3(width, -height, thickness / 2));


            // Define triangles (faces) of the cuboid
            trimesh.AddTriangle(index, index + 1, index + 2);
            trimesh.AddTriangle(index, index + 2, index + 3);
            // The remaining faces follow in pairs: 0-3-4-7 at y = -height, 0-1-4-5 at x = -width,
            // 1-2-5-6 at y = +height, 2-3-6-7 at x = +width, and 4-5-6-7 at the front, for twelve
            // triangles in all.
            trimesh.AddTriangle(index, index + 3, index + 4);
            trimesh.AddTriangle(index + 4, index + 3, index + 7);
            trimesh.AddTriangle(index, index + 5, index + 1);
            trimesh.AddTriangle(index, index + 4, index + 5);
            trimesh.AddTriangle(index + 1, index + 6, index + 2);
            trimesh.AddTriangle(index + 1, index + 5, index + 6);
            trimesh.AddTriangle(index + 3, index + 2, index + 7);
            trimesh.AddTriangle(index + 2, index + 6, index + 7);
            trimesh.AddTriangle(index + 4, index + 7, index + 5);
            trimesh.AddTriangle(index + 7, index + 6, index + 5);



            return trimesh;
        }

        private Trimesh CreateCircularTriMesh(float radius, float thickness)
        {
            // A circle is an ellipse with equal semi-axes.
            return CreateEllipticalTriMesh(radius, radius, thickness);
        }

        /// <summary>
        /// Vertex 0 is the top centre, 1 to 21 form the top rim, 22 is the bottom centre and 23 to
        /// 43 form the bottom rim, 44 vertices in all. The triangles are 20 on top, 40 on the side
        /// and 20 on the bottom.
        /// </summary>
        private Trimesh CreateEllipticalTriMesh(float semimajor, float semiminor, float thickness)
        {
            // Implementation for creating an elliptical tri-mesh
            // Return a Trimesh object
            Trimesh trimesh = new Trimesh();
            int segments = 20; // Number of segments to create the ellipse
            trimesh.AddVertex(new Vector3(0, 0, thickness / 2));
            // The points i = 0 and i = segments coincide, which closes the rim without wrapping
            // indices. Because x is scaled by semiminor and y by semimajor, i = 0 lies at (0,
            // semimajor).
            for (int i = 0; i <= segments; i++)
            {
                float x = Mathf.Sin(Mathf.PI * 2 * i / segments) * semiminor;
                float y = Mathf.Cos(Mathf.PI * 2 * i / segments) * semimajor;
                float z = thickness / 2;
                trimesh.AddVertex(new Vector3(x, y, z));
            }

            trimesh.AddVertex(new Vector3(0, 0, -thickness / 2));

            for (int i = 0; i <= segments; i++)
            {
                float x = Mathf.Sin(Mathf.PI * 2 * i / segments) * semiminor;
                float y = Mathf.Cos(Mathf.PI * 2 * i / segments) * semimajor;
                float z = -thickness / 2;
                trimesh.AddVertex(new Vector3(x, y, z));
            }

            for (int i = 0; i < segments; i++)
            {
                int a = 0;
                int b = i + 1;
                int c = i + 2;
                trimesh.AddTriangle(a, b, c);
            }

            for (int i = 0; i < segments; i++)
            {
                int a = i + 1;
                int b = i + 2;

                // The index segments + 2 = 22 is the bottom centre, so c and d are the bottom rim
                // vertices under top rim vertices a and b. For i = 0 the quad is 1, 2, 23, 24.
                int c = segments + 2 + i + 1;
                int d = segments + 2 + i + 2;
                trimesh.AddTriangle(a, d, c);
                trimesh.AddTriangle(a, b, d);

            }

            for (int i = 0; i < segments; i++)
            {
                int a = segments + 2;
                int b = segments + 2 + i + 1;
                int c = segments + 2 + i + 2;
                // The winding is reversed relative to the top fan, so the bottom cap faces the
                // opposite way.
                trimesh.AddTriangle(a, c, b);
            }

            return trimesh;
        }

        private Trimesh CreateIrregularTriMesh(Vector3[] vertices)
        {

            Trimesh trimesh = new Trimesh();
            int segments = vertices.Length;
            for (int i = 0; i < segments; i++)
            {
                Vector3 p = vertices[i];
                trimesh.AddVertex(p);
            }

            // Fan triangulation from vertex 0: n points give n - 2 triangles, so 5 points give
            // (0,1,2), (0,2,3) and (0,3,4). Fewer than 3 points give vertices but no triangles.
            // The fan covers the outline when every point is visible from the first one, as in a
            // convex polygon.
            for (int i = 1; i < segments - 1; i++)
            {

                int a = 0;
                int b = i;
                int c = i + 1;
                trimesh.AddTriangle(a, b, c);
            }
            return trimesh;
        }

        private Trimesh CreateVerticalPlaneTriMesh(float zmin, float zmax, Vector3[] vertices)
        {
            Trimesh trimesh = new Trimesh();
            int segments = vertices.Length;
            for (int i = 0; i < segments; i++)
            {
                Vector3 p = vertices[i];
                trimesh.AddVertex(new Vector3(p.x, p.y, zmin));
                trimesh.AddVertex(new Vector3(p.x, p.y, zmax));
            }

            // The loop starts at 0, so every pair of neighbouring points is joined; with n
            // points the wall has n - 1 quads.
            for (int i = 0; i < segments - 1; i++)
            {

                // The quad between points i and i + 1 uses bottom a, top b, next bottom c and next
                // top d. For i = 1 these are 2, 3, 4 and 5, split into (a, d, b) and (a, c, d).
                int a = i * 2;
                int b = (i * 2) + 1;
                int c = (i * 2) + 2;

                int d = (i * 2) + 3;
                trimesh.AddTriangle(a, d, b);
                trimesh.AddTriangle(a, c, d);
            }
            return trimesh;
        }




        #endregion
    }
}
