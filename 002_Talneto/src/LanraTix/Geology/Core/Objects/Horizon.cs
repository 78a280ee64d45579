/*
 * A cyan surface that maps itself by triangulation, sorting its polylines by index and each line's
 * points along one axis.
 */
using System.Linq;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Objects;

namespace Talneto.LanraTix.Geology.Core.Objects;
public class Horizon : Surface
{
    public Horizon(ItemId id) : base(id)
    {
        Color = Color.CYAN;
    }

    public override void Map(IProject project)
    {
        DoTriangulate();
    }

    protected override Polyline[] DoSortPolylinesAndNodes(System.Collections.Generic.IEnumerable<Polyline> polylines,
        bool xDirection)
    {
        // The key selector reorders each line's points, by y when Slice is 0 and by x otherwise,
        // as ToArray runs the sort.
        var values = polylines.OrderBy(line =>
        {
            var index = line.Slice;
            //index 0 is y, index 1 is x axis
            line.Points = line.Points.OrderBy(p => index == 0 ? p.y : p.x).ToList();

            return line.Index;
        });

        return values.ToArray();
    }
}
