// Hand-written members beside the flatc output (Data.fbs): vectors of structs read as spans of a layout-equal
// struct (e.g. Vector3 for float3), the extent of a point list, and binary serialization of a root table.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Google.FlatBuffers;
using Talneto.LanraTix.Data.Geometry;

namespace Talneto.LanraTix.Data.Geometry.Unity
{
    internal static class VectorSpan
    {
        // The runtime's __vector_as_arraysegment counts elements, not bytes: the segment is taken over the vector's bytes.
        public static Span<T> As<T>(Table table, int field) where T : struct
        {
            var o = table.__offset(field);
            return o == 0 ? Span<T>.Empty : MemoryMarshal.Cast<byte, T>(table.bb.ToArraySegment(table.__vector(o), table.__vector_len(o) * Marshal.SizeOf<T>()).AsSpan());
        }

        public static byte[] Finish(FlatBufferBuilder builder, int root)
        {
            builder.Finish(root);
            return builder.SizedByteArray();
        }
    }

    public partial struct Trimesh { public Span<T> GetVerticesAs<T>() where T : struct => VectorSpan.As<T>(__p, 4); }
    public partial struct PointSet { public Span<T> GetPointsAs<T>() where T : struct => VectorSpan.As<T>(__p, 4); }
    public partial struct Polyline { public Span<T> GetPointsAs<T>() where T : struct => VectorSpan.As<T>(__p, 4); }
    public partial struct PillarGrid { public Span<T> GetCoordAs<T>() where T : struct => VectorSpan.As<T>(__p, 8); }
    public partial struct GridMeshSurface { public Span<T> GetVerticesAs<T>() where T : struct => VectorSpan.As<T>(__p, 4); }
    public partial struct XyzBorehole { public Span<T> GetStationsAs<T>() where T : struct => VectorSpan.As<T>(__p, 4); }

    public partial class GridMeshSurfaceT
    {
        public byte[] SerializeToBinary()
        {
            var builder = new FlatBufferBuilder(0x10000);
            return VectorSpan.Finish(builder, GridMeshSurface.Pack(builder, this).Value);
        }
    }

    public partial class ExtentT
    {
        /// <summary>Axis-aligned box of the points (no rotation); an empty list gives a zero box at the origin.</summary>
        public static ExtentT Create(IEnumerable<float3T> points)
        {
            var list = points.Where(p => p != null).ToList();
            if (list.Count == 0) return new ExtentT { Rotation = new float4T { W = 1 } };
            float minX = list.Min(p => p.X), minY = list.Min(p => p.Y), minZ = list.Min(p => p.Z);
            float maxX = list.Max(p => p.X), maxY = list.Max(p => p.Y), maxZ = list.Max(p => p.Z);
            return new ExtentT
            {
                Center = new float3T { X = (minX + maxX) / 2, Y = (minY + maxY) / 2, Z = (minZ + maxZ) / 2 },
                Size = new float3T { X = maxX - minX, Y = maxY - minY, Z = maxZ - minZ },
                Rotation = new float4T { W = 1 }
            };
        }
    }
}
