// Hand-written member beside the flatc output (Data.fbs): the texture coordinates read as a span of a layout-equal struct.
using System;
using Talneto.LanraTix.Data.Geometry.Unity;

namespace Talneto.LanraTix.Data.Geometry.Trimesh
{
    public partial struct TexturedTrimesh { public Span<T> GetUvsAs<T>() where T : struct => VectorSpan.As<T>(__p, 8); }
}
