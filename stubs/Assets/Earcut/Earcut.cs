// Stand-in for Earcut (EarcutNet, a port of mapbox earcut): ear-clipping triangulation of a polygon given as flat coordinates.
// Holes are not supported (no caller passes any).
using System;
using System.Collections.Generic;

public static class Earcut
{
    public static List<int> Tessellate(IList<double> data, IList<int> holeIndices, int dim = 2)
    {
        if (holeIndices != null && holeIndices.Count > 0) throw new NotSupportedException("Earcut stand-in: holes are not supported.");
        var result = new List<int>();
        var n = data.Count / dim;
        if (n < 3) return result;
        var area = 0.0;
        for (int i = 0, j = n - 1; i < n; j = i++) area += (data[j * dim] - data[i * dim]) * (data[i * dim + 1] + data[j * dim + 1]);
        // Walks the ring counter-clockwise so a convex corner has a positive cross product.
        var ring = new List<int>(n);
        for (var i = 0; i < n; i++) ring.Add(area > 0 ? i : n - 1 - i);
        double X(int v) => data[v * dim];
        double Y(int v) => data[v * dim + 1];
        double Cross(int a, int b, int c) => (X(b) - X(a)) * (Y(c) - Y(a)) - (Y(b) - Y(a)) * (X(c) - X(a));
        var k = 0;
        var stall = 0;
        while (ring.Count > 3)
        {
            var count = ring.Count;
            int ia = (k + count - 1) % count, ib = k % count, ic = (k + 1) % count;
            int a = ring[ia], b = ring[ib], c = ring[ic];
            var isEar = Cross(a, b, c) > 0;
            for (var m = 0; isEar && m < count; m++)
            {
                var p = ring[m];
                if (m == ia || m == ib || m == ic || X(p) == X(a) && Y(p) == Y(a) || X(p) == X(b) && Y(p) == Y(b) || X(p) == X(c) && Y(p) == Y(c)) continue;
                isEar = !(Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0);
            }
            // A polygon with no ear left (self-intersecting or degenerate) is cut at the current corner anyway.
            if (isEar || stall >= count)
            {
                if (Cross(a, b, c) != 0 || stall >= count) result.AddRange(new[] { a, b, c });
                ring.RemoveAt(ib);
                stall = 0;
                k = ib == 0 ? 0 : ib - 1;
            }
            else
            {
                k = ib + 1;
                stall++;
            }
        }
        if (Cross(ring[0], ring[1], ring[2]) != 0) result.AddRange(ring);
        return result;
    }
}
