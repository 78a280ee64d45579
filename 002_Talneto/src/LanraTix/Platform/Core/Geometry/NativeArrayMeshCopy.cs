using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace Talneto.LanraTix.Platform.Core.Geometry
{
    /// <summary>
    /// Builds a mesh from vertex and triangle lists, copying them off the main thread.
    /// </summary>
    public static class NativeArrayMeshCopy
    {
        /// <summary>
        /// An empty mesh whose index format fits vertexCount vertices.
        /// </summary>
        public static Mesh CreateMesh(int vertexCount, int indexCount)
        {
            return new Mesh { indexFormat = vertexCount > ushort.MaxValue ? IndexFormat.UInt32 : IndexFormat.UInt16 };
        }

        public static async Task FillMesh(Mesh mesh, IEnumerable<Vector3> vertices, IEnumerable<int> triangles)
        {
            var (vertexArray, triangleArray) = await Task.Run(() => (vertices.ToArray(), triangles.ToArray()));
            mesh.vertices = vertexArray;
            mesh.triangles = triangleArray;
            mesh.RecalculateBounds();
        }
    }
}
