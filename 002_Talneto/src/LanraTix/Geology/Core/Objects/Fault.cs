/*
 * A blue surface that maps by triangulating only, and sorts polylines by Index while reordering
 * each line's points by ascending z.
 */
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Services;
using Talneto.LanraTix.Platform.Core.Graphics;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class Fault : Surface
    {
        public Fault(ItemId id) : base(id)
        {
            this.Color = Color.BLUE;
        }

        public override void Map(IProject project)
        {
            DoTriangulate();
        }

        protected override Polyline[] DoSortPolylinesAndNodes(IEnumerable<Polyline> polylines, bool xDirection)
        {
            return polylines.OrderBy(line =>
            {
                // Sorting happens inside the key selector, so each polyline's Points is replaced
                // as a side effect; OrderBy computes each key once and ToArray forces it, so every
                // line is sorted exactly once per call.
                line.Points = line.Points.OrderBy(p => p.z).ToList();
                return line.Index;
            }).ToArray();
        }
    }
}
