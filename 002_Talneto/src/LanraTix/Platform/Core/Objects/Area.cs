/*
 * Describes a box-shaped region as an origin (OX, OY, OZ) plus cell counts NX, NY, NZ and cell
 * sizes DX, DY, DZ, so each extent is a count times a size. The same extents feed the information
 * list, the eight corner vertices and twelve triangles of a box mesh, and three sets of grid lines
 * for east, north and depth. Vertex and grid line positions shift X and Y by LocalWorld but leave
 * Z unshifted. Each grid method converts the extent it steps along with unitFactor and passes it
 * to GetStepSize to get the line spacing.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Graphics;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Color = Talneto.LanraTix.Platform.Core.Graphics.Color;

namespace Talneto.LanraTix.Platform.Core.Objects
{
    public class Area : Item, IArea
    {
        /// <summary>
        /// Origin of the box in master units; vertices, grid lines and the first grid step are all
        /// measured from here.
        /// </summary>
        public double OX { get; set; }

        public double OY { get; set; }

        public double OZ { get; set; }

        /// <summary>
        /// Cell count along east; multiplied by DX it gives the east extent, so NX 10 and DX 0.1
        /// give 1.
        /// </summary>
        public int NX { get; set; }

        public int NY { get; set; }

        public int NZ { get; set; }

        public double DX { get; set; }

        public double DY { get; set; }

        public double DZ { get; set; }

        public double SCALINGZ { get; set;  }
        
        /// <summary>
        /// Offset subtracted from the X and Y of every vertex and grid line point; its Z is never
        /// read in this class.
        /// </summary>
        public Vector3 LocalWorld { get; set; }
        public bool IsLocal { get; set; }
        /// <summary>
        /// Defaults make a box of 10 by 10 by 10 cells of size 0.1, so each extent is 1, in dark
        /// grey with no local offset.
        /// </summary>
        public Area() : base(new ItemId("AREA"))
        {
            Color = new Color(.25f, .25f, .25f);
            OX = 0;
            OY = 0;
            OY = 0;
            NX = 10;
            NY = 10;
            NZ = 10;
            DX = 0.1;
            DY = 0.1;
            DZ = 0.1;
            SCALINGZ = 1;
            IsLocal = false;
            LocalWorld = new Vector3();
        }

        

        /// <summary>
        /// Extends the base list with the three extents; East and North use the distance template
        /// and Depth the depth template, so the unit service can format depth differently.
        /// </summary>
        public override List<IInformationItem> GetInformation()
        {
            var items = base.GetInformation();
            items.Add(new InformationItemUnitValue
            {
                Name = "East",
               Value = (float)(DX * NX),
               PropertyTemplateName = JewelPropertyTemplate.Distance.Name
            });

            items.Add(new InformationItemUnitValue
            {
                Name = "North",
               Value = (float)(DY * NY),
                PropertyTemplateName = JewelPropertyTemplate.Distance.Name
            });
            items.Add(new InformationItemUnitValue
            {
                Name = "Depth",
                Value = (float)(DZ * NZ),
                PropertyTemplateName = JewelPropertyTemplate.Depth.Name
            });

            return items;
        }

        /// <summary>
        /// Get structure vertices
        /// </summary>
        /// <returns></returns>
        public List<Vector3> GetVertices()
        {
            List<Vector3> vertices = new List<Vector3>();

            // Extents are computed in float here, so the corners carry float precision rather than
            // double.
            float nX = NX * (float)DX;
            float nY = NY * (float)DY;
            float nZ = NZ * (float)DZ;


            // Only X and Y are moved by LocalWorld; Z stays at OZ.
            var orx = (float)OX-LocalWorld.x; var ory = ((float)OY-LocalWorld.y); var orz = (float)OZ;
            
              // Indices 0 to 3 walk the face at orz, and 4 to 7 repeat them at orz + nZ, so index
              // i + 4 lies directly above index i; GetTriangles depends on this order.
              vertices.Add(new Vector3(orx,ory,orz));
             vertices.Add(new Vector3(orx, ory + nY, orz));
             vertices.Add(new Vector3(orx + nX, ory + nY, orz));
             vertices.Add(new Vector3(orx + nX, ory, orz));
             vertices.Add(new Vector3(orx, ory, orz+nZ));
             vertices.Add(new Vector3(orx, ory + nY, orz+nZ));
             vertices.Add(new Vector3(orx + nX, ory + nY, orz+nZ));
             vertices.Add(new Vector3(orx + nX, ory, orz+nZ));
            return vertices;
        }

        /// <summary>
        /// Get structure triangles
        /// </summary>
        /// <returns></returns>
        public List<int> GetTriangles()
        {
            List<int> triangles = new List<int>();

            // Two triangles per face over the eight corners from GetVertices: first the face at
            // OZ, then the faces at ory, at orx, at ory + nY and at orx + nX, and last the face at
            // OZ + nZ, twelve triangles in all.
            triangles.AddRange(new List<int> { 0, 1, 2 });
            triangles.AddRange(new List<int> { 0, 2, 3 });
            triangles.AddRange(new List<int> { 0, 3, 4 });
            triangles.AddRange(new List<int> { 4, 3, 7 });
            triangles.AddRange(new List<int> { 0, 5, 1 });
            triangles.AddRange(new List<int> { 0, 4, 5 });
            triangles.AddRange(new List<int> { 1, 6, 2 });
            triangles.AddRange(new List<int> { 1, 5, 6 });
            triangles.AddRange(new List<int> { 3, 2, 7 });
            triangles.AddRange(new List<int> { 2, 6, 7 });
            triangles.AddRange(new List<int> { 4, 7, 5 });
            triangles.AddRange(new List<int> { 7, 6, 5 });
            return triangles;
        }

        /// <summary>
        /// Calculation of the Gridlines
        /// </summary>
        /// <returns>A list of grid lines with start, end, and an annotated point</returns>
        public List<AreaGridLine> GetGridLinesEast(double unitFactor)
        {
            var gridLines = new List<AreaGridLine>();
            //factor to convert master unit to visible unit
            var lengthScaled = DX * NX * unitFactor;

            // Extent across the lines, which sets each line's length and the small offsets for its
            // tick and label.
            double width = DY* NY* unitFactor;
            
            //size of the gridline steps
            var stepSize = GetStepSize(lengthScaled);

            // rest is where the origin falls inside a step, so x starts at the next step boundary
            // above it; with OX 3, unitFactor 1 and stepSize 5, rest is 3 and x is 5, while with
            // OX 10 rest is 0 and the first line is at 15, not on the origin.
            var rest = OX * unitFactor % stepSize;

            var x = OX * unitFactor + stepSize-rest;

            var xMax = OX * unitFactor + lengthScaled;

            // The bound is inclusive, so a line lying exactly on the far edge is kept.
            while (x <= xMax)
            {
                // The tick reaches 1 percent of the width past the edge and the label sits at 2
                // percent; both are in scaled units, hence the division by unitFactor below.
                double distance = width/100.0;
                double distance2 = width/ 50.0;
                // Positions are divided by unitFactor to return to master units before the
                // LocalWorld shift, while Value keeps the unshifted coordinate for labeling.
                var gridLine = new AreaGridLine
                {
                  Start = Vector3Ex.ToVector3(x / unitFactor - LocalWorld.x, OY - LocalWorld.y - distance / unitFactor, OZ),
                    End = Vector3Ex.ToVector3(x / unitFactor - LocalWorld.x, OY - LocalWorld.y + width / unitFactor, OZ),
                    Annotation = Vector3Ex.ToVector3(x / unitFactor - LocalWorld.x, OY - LocalWorld.y - distance2 / unitFactor, OZ),
                    Value = (float)(x / unitFactor)
                };

                gridLines.Add(gridLine);

                x += stepSize;
            }
            

            return gridLines;
        }

        /// <summary>
        /// Same stepping as GetGridLinesEast but along Y: steps over the north extent, each line
        /// spans the full east extent, and ticks and labels extend west of OX.
        /// </summary>
        public List<AreaGridLine> GetGridLinesNorth(double unitFactor)
        {
            var gridLines = new List<AreaGridLine>();
            //factor to convert master unit to visible unit
            var lengthScaled = DX * NX * unitFactor;

            double width = DY * NY * unitFactor;

            //size of the gridline steps
            var stepSize = GetStepSize(width);

            var rest = OY * unitFactor % stepSize;

            var y = OY * unitFactor + stepSize - rest;

            var yMax = OY * unitFactor + width;

            while (y <= yMax)
            {
                double distance = lengthScaled / 100.0;
                double distance2 = lengthScaled / 50.0;
                var gridLine = new AreaGridLine
                {
                    Start = Vector3Ex.ToVector3(OX - LocalWorld.x - distance / unitFactor, y / unitFactor - LocalWorld.y, OZ),
                    End = Vector3Ex.ToVector3(OX - LocalWorld.x + lengthScaled / unitFactor, y / unitFactor - LocalWorld.y, OZ),
                    Annotation = Vector3Ex.ToVector3(OX - LocalWorld.x - distance2 / unitFactor, y / unitFactor - LocalWorld.y, OZ),
                    Value = (float)(y / unitFactor)
                };

                gridLines.Add(gridLine);

                y += stepSize;
            }


            return gridLines;

        }


        /// <summary>
        /// Depth lines step along Z over the depth extent at the west edge; each runs from a tick
        /// offset south of OY up to OY, sized from the north extent, and its Z gets no LocalWorld
        /// shift.
        /// </summary>
        public List<AreaGridLine> GetGridLinesDepth(double unitFactor)
        {
            var gridLines = new List<AreaGridLine>();
            //factor to convert master unit to visible unit
            var lengthScaled = DY * NY * unitFactor;

            double width = DZ * NZ * unitFactor;

            //size of the gridline steps
            var stepSize = GetStepSize(width);

            var rest = OZ * unitFactor % stepSize;

            var y = OZ * unitFactor + stepSize - rest;

            var yMax = OZ * unitFactor + width;
            
             while (y <= yMax)
             {
                 double distance = lengthScaled/100.0;
                 double distance2 = lengthScaled/50.0;
                 var gridLine = new AreaGridLine
                 {
                     Start = Vector3Ex.ToVector3(OX - LocalWorld.x, OY - LocalWorld.y - distance / unitFactor, y / unitFactor),
                     End = Vector3Ex.ToVector3(OX - LocalWorld.x, OY - LocalWorld.y, y / unitFactor),
                     Annotation = Vector3Ex.ToVector3(OX - LocalWorld.x, OY - LocalWorld.y - distance2 / unitFactor, y / unitFactor),
                     Value = (float)(y / unitFactor)
                 };

                 gridLines.Add(gridLine);

                 y += stepSize;
             }
             


            return gridLines;

        }

        /// <summary>
        /// Takes the power of ten at or below length, then halves it until at least five steps fit.
        /// For 37, Log10 is 1.57, truncated to 1, so 10 gives 3.7 steps, and halving to 5 gives 7.4
        /// steps, returning 5; for 100 it tries 100, 50 and 25 and returns 12.5, which gives 8
        /// steps. Below 1 the cast truncates toward zero, so the search starts at 1 and keeps
        /// halving.
        /// </summary>
        public float GetStepSize(double length)
        {
            int a = (int)System.Math.Log10(length);
            float stepsize = (float)System.Math.Pow(10, a);
            var steps = length / stepsize;
            while (steps < 5)
            {
                stepsize /= 2;
                steps = length / stepsize;
            }

            return stepsize;
        }
    }

    /// <summary>
    /// Helper struct used to store informatonm about painting gridLines.
    /// </summary>
    public struct AreaGridLine
    {
        public Vector3 Start { get; set; }
        public Vector3 End { get; set; }
        /// <summary>
        /// Label anchor, placed twice as far out from the edge as Start.
        /// </summary>
        public Vector3 Annotation { get; set; }
        /// <summary>
        /// Unshifted master-unit coordinate of the line, used as its label value.
        /// </summary>
        public float Value { get; set; }
    }
}
