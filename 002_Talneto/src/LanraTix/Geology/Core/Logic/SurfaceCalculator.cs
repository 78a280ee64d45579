/*
 * Builds and edits geological surfaces. It creates a horizon or fault from a command, adds or
 * removes picked nodes on a slice polyline, and rebuilds a surface's triangle mesh, either by
 * inverse-distance interpolation or as a jittered flat sheet. The pick methods fetch the surface
 * from the project service by item id, edit it, then call Map and UpdateCreateProperty in that
 * order. Both mesh builders clear the Trimesh first. They then add vertices with i as the outer
 * loop and j as the inner loop, and index the triangles against that same order, so the vertex and
 * triangle loops must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Core.Commands.Dtos;
using Talneto.LanraTix.Geology.Core.Enums;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Algorithms.Interpolation;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Geology.Core.Logic
{
    public static class SurfaceCalculator
    {
        /// <summary>
        /// Returns null for any surface type other than HORIZON or FAULT. Otherwise the new surface
        /// takes the command's id, name and colour, and is marked modelled and editable.
        /// </summary>
        public static ISurface Create(SurfaceCreateCommandDto commandDto)
        {
            Surface surface = null;

            switch (commandDto.SurfaceType)
            {
                case SurfaceType.HORIZON:
                    surface = new Horizon(commandDto.ItemId);
                    break;
                case SurfaceType.FAULT:
                    surface = new Fault(commandDto.ItemId);
                    break;
            }

            if (surface == null) return null;

            surface.Name = commandDto.Name;
            surface.IsModelled = true;
            surface.Color = commandDto.Color;
            surface.IsEditable = true;

            return surface;
        }

        public static ISurface NewPick(SurfaceNewPickCommandDto commandDto)
        {
            IProjectService projectService = ServiceContainer.Instance.GetService<IProjectService>();
            // The result of FindById is used without a null check, so the command's item id must
            // name an existing Surface.
            Surface surface = projectService.Project.FindById<Surface>(commandDto.ItemId);

            var v = commandDto.Location;
            var s = commandDto.Slice;
            var i = commandDto.Index;

            // The node is added only when EnsureValidSlice accepts the slice; otherwise the
            // surface is returned with no mapping or property update.
            if (surface.EnsureValidSlice(s))
            {
                // The polyline for this slice and index comes from EnsurePolyline and is flagged
                // as a seed line before the picked location is appended to it.
                var polyline = surface.EnsurePolyline(s, i, 0);
                polyline.IsSeedLine = true;
                surface.AddPolyLineNode(polyline, v);
                surface.Map(projectService.Project);
                surface.UpdateCreateProperty();
            }

            return surface;
        }

        public static ISurface RemovePick(SurfaceNewPickCommandDto commandDto)
        {
            IProjectService projectService = ServiceContainer.Instance.GetService<IProjectService>();
            Surface surface = projectService.Project.FindById<Surface>(commandDto.ItemId);

            var v = commandDto.Location;
            var s = commandDto.Slice;
            var i = commandDto.Index;

            // Unlike NewPick, removal runs with no slice check, and remapping and the property
            // update always follow.
            surface.RemovePolyLineNode(s, i, 0, v);
            surface.Map(projectService.Project);
            surface.UpdateCreateProperty();

            return surface;
        }

        public static ISurface Interpolate(ISurface surface, Platform.Core.Objects.IArea area, ITopSet topSet, IEnumerable<UnityEngine.Vector3> locations, float power)
        {
            surface.Trimesh.Clear();

            // Local areas are meshed from the origin (0, 0); other areas start at their OX, OY
            // offset.
            var ox = area.IsLocal ? 0 : (float)area.OX;
            var oy = area.IsLocal ? 0 : (float)area.OY;

            var dx = area.DX * area.NX;
            var dy = area.DY * area.NY;

            // The full area extent is always split into 100 by 100 cells, giving 101 nodes per
            // axis, whatever the area's own NX and NY. For example, 50 cells of 20 units give an
            // extent of 1000 and a gridDx of 10.
            var nx = 100;
            var ny = 100;
            var gridDx = (float)dx / nx;
            var gridDy = (float)dy / ny;
            float z = 0;

            var idw = new IDW(power);

            // Sentinel bounds. With no tops or locations, min stays above max, no node passes the
            // box test, and the index range stays at int.MaxValue/MinValue.
            double minX = 1e10, minY = 1e10;
            double maxX = -1e10, maxY = -1e10;

            if (topSet != null)
            {
                foreach (var top in topSet.Tops)
                {
                    idw.AddLocation(top.Location);
                    // Tops are weighted by their z value (depth), as the free locations below are.
                    idw.AddValue(top.Location.z);

                    minX = Math.Min(minX, top.Location.x);
                    minY = Math.Min(minY, top.Location.y);
                    maxX = Math.Max(maxX, top.Location.x);
                    maxY = Math.Max(maxY, top.Location.y);
                }
            }

            if (locations != null)
            {
                foreach (var loc in locations)
                {
                    idw.AddLocation(loc);
                    idw.AddValue(loc.z);

                    minX = Math.Min(minX, loc.x);
                    minY = Math.Min(minY, loc.y);
                    maxX = Math.Max(maxX, loc.x);
                    maxY = Math.Max(maxY, loc.y);
                }
            }

            // Finds the range of grid node indices that lie inside the bounding box of all input
            // points.
            int minI = int.MaxValue;
            int minJ = int.MaxValue;
            int maxI = int.MinValue;
            int maxJ = int.MinValue;

            for (int i = 0; i <= nx; i++)
            {
                for (int j = 0; j <= ny; j++)
                {
                    var px = ox + i * gridDx;
                    var py = oy + j * gridDy;

                    if (px >= minX && px <= maxX && py >= minY && py <= maxY)
                    {
                        minI = Math.Min(i, minI);
                        minJ = Math.Min(j, minJ);
                        maxI = Math.Max(i, maxI);
                        maxJ = Math.Max(j, maxJ);
                    }
                }
            }

            // Widens the range by one node on each side, clamped to 0..100; nodes 10..20 become
            // 9..21. If no node fell in the box, minI ends at int.MaxValue - 1 and maxI at
            // int.MinValue + 1, so the vertex loops below run no iterations.
            minI = Math.Max(0, minI - 1);
            minJ = Math.Max(0, minJ - 1);
            maxI = Math.Min(nx, maxI + 1);
            maxJ = Math.Min(ny, maxJ + 1);

            for (int i = minI; i <= maxI; i++)
            {
                for (int j = minJ; j <= maxJ; j++)
                {
                    var px = ox + i * gridDx;
                    var py = oy + j * gridDy;
                    var point = new UnityEngine.Vector3(px, py, 0);

                    // The height at each node comes from IDW, queried with z set to 0.
                    idw.Interpolate(point, out z);

                    // The vertex is stored as (x, y, height), unlike Randomize.
                    surface.AddVertex(px, py, z);
                }
            }

            // Vertex indices are relative to minI and minJ, with maxJ - minJ + 1 vertices per i
            // step. With a row width of 3, cell (0,0) uses vertices 0, 1, 3 and 4, giving
            // triangles (0,4,1) and (0,3,4).
            for (int i = 0; i < maxI - minI; i++)
            {
                for (int j = 0; j < maxJ - minJ; j++)
                {
                    int ix = i * (maxJ - minJ + 1) + j;
                    int iy = i * (maxJ - minJ + 1) + (j + 1);
                    int dx1 = (i + 1) * (maxJ - minJ + 1) + j;
                    int dy1 = (i + 1) * (maxJ - minJ + 1) + (j + 1);
                    surface.AddTriangle(ix, dy1, iy);
                    surface.AddTriangle(ix, dx1, dy1);
                }
            }

            return surface;
        }

        /// <summary>
        /// Meshes the area's own NX by NY grid, always offset by OX and OY even for local areas.
        /// Each height is depth plus noise in [0, 0.025), and the vertex is stored as (x, height,
        /// y) with height as the second coordinate.
        /// </summary>
        public static ISurface Randomize(Surface surface, Platform.Core.Objects.Area area, float depth)
        {
            surface.Trimesh.Clear();

            var ox = (float)area.OX;
            var oy = (float)area.OY;
            var nx = area.NX;
            var ny = area.NY;
            var dx = (float)area.DX;
            var dy = (float)area.DY;

            var random = new Random();

            for (int i = 0; i <= nx; i++)
            {
                for (int j = 0; j <= ny; j++)
                {
                    var px = ox + i * dx;
                    var py = oy + j * dy;
                    var pz = depth + (float)(random.NextDouble() / 40);
                    surface.AddVertex(px, pz, py);
                }
            }

            // Uses the same two-triangles-per-cell indexing as Interpolate, with a row width of ny
            // + 1 because every node was added.
            for (int i = 0; i < nx; i++)
            {
                for (int j = 0; j < ny; j++)
                {
                    int ix = i * (ny + 1) + j;
                    int iy = i * (ny + 1) + (j + 1);
                    int dx1 = (i + 1) * (ny + 1) + j;
                    int dy1 = (i + 1) * (ny + 1) + (j + 1);
                    surface.AddTriangle(ix, dy1, iy);
                    surface.AddTriangle(ix, dx1, dy1);
                }
            }

            return surface;
        }
    }
}
