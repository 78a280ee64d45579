// Builds GameObjects from a glTF 2.0 file read by the SharpGLTF package, for the TriLib stand-in: one object per node, one child
// per mesh primitive with its positions, normals, first UVs and triangles (glTF's right-handed axes mirrored on X for Unity),
// and its mesh collider when the options generate colliders.
using System.Linq;
using SharpGLTF.Schema2;
using UnityEngine;
using Material = UnityEngine.Material;
using Mesh = UnityEngine.Mesh;

namespace TriLibCore
{
    internal static class GltfModelBuilder
    {
        internal static GameObject Build(string path, bool colliders)
        {
            var model = ModelRoot.Load(path);
            var root = new GameObject(System.IO.Path.GetFileNameWithoutExtension(path));
            foreach (var node in (model.DefaultScene ?? model.LogicalScenes.First()).VisualChildren) AddNode(node, root.transform, colliders);
            return root;
        }

        private static void AddNode(Node node, Transform parent, bool colliders)
        {
            var go = new GameObject(string.IsNullOrEmpty(node.Name) ? "Node" + node.LogicalIndex : node.Name);
            go.transform.SetParent(parent, false);
            var t = node.LocalTransform;
            go.transform.localPosition = new Vector3(-t.Translation.X, t.Translation.Y, t.Translation.Z);
            go.transform.localRotation = new Quaternion(t.Rotation.X, -t.Rotation.Y, -t.Rotation.Z, t.Rotation.W);
            go.transform.localScale = new Vector3(t.Scale.X, t.Scale.Y, t.Scale.Z);
            if (node.Mesh != null)
            {
                foreach (var primitive in node.Mesh.Primitives)
                {
                    var positions = primitive.GetVertexAccessor("POSITION")?.AsVector3Array();
                    if (positions == null) continue;
                    var mesh = new Mesh { name = node.Mesh.Name };
                    mesh.vertices = positions.Select(p => new Vector3(-p.X, p.Y, p.Z)).ToArray();
                    var normals = primitive.GetVertexAccessor("NORMAL")?.AsVector3Array();
                    if (normals != null) mesh.normals = normals.Select(n => new Vector3(-n.X, n.Y, n.Z)).ToArray();
                    var uvs = primitive.GetVertexAccessor("TEXCOORD_0")?.AsVector2Array();
                    if (uvs != null) mesh.uv = uvs.Select(uv => new Vector2(uv.X, 1 - uv.Y)).ToArray();
                    mesh.triangles = primitive.GetTriangleIndices().SelectMany(tri => new[] { tri.Item1, tri.Item3, tri.Item2 }).ToArray();
                    mesh.RecalculateBounds();
                    var part = new GameObject(mesh.name);
                    part.transform.SetParent(go.transform, false);
                    part.AddComponent<MeshFilter>().sharedMesh = mesh;
                    // Each material is a plain Standard-shader material carrying only the glTF
                    // material's name, with no colours or textures read; TriLib builds materials
                    // from the model's material data.
                    part.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = primitive.Material?.Name ?? "Default" };
                    if (colliders) part.AddComponent<MeshCollider>().sharedMesh = mesh;
                }
            }
            foreach (var child in node.VisualChildren) AddNode(child, go.transform, colliders);
        }
    }
}
