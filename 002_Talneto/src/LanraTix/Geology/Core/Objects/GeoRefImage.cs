/*
 * Places an image as a quad from four corners: CreatePlaneFromCorners builds a two-triangle mesh,
 * anchors the item at C2 and stores the corners rotated by the azimuth from C2 to C0. GetUV
 * rotates a point the same way and scales it against those stored corners, so the corners must be
 * set and the plane built first.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Geometry;
using Talneto.LanraTix.Platform.Core.Objects;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class GeoRefImage : Item, IGeoRefImage
    {
        public Trimesh Trimesh { get; } = new Trimesh();

        /// <summary>
        /// Rotated corners in mesh vertex order; all zero until CreatePlaneFromCorners runs.
        /// </summary>
        private UnityEngine.Vector3[] uvLocations = new[]
        {
            UnityEngine.Vector3.zero,
            UnityEngine.Vector3.zero,
            UnityEngine.Vector3.zero,
            UnityEngine.Vector3.zero,
        };

        public GeoRefImage(ItemId id) : base(id)
        {
        }

        public override List<IInformationItem> GetInformation()
        {
            List<IInformationItem> items = base.GetInformation();

            items.Add(new InformationItemUnitValue
            {
                Name = "Width",
                Value = Width,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Distance.Name
            });
            items.Add(new InformationItemUnitValue
            {
                Name = "Height",
                Value = Height,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Distance.Name
            });

            return items;
        }

        public float Width { get; set; }

        public float Height { get; set; }

        public double Inclination { get; set; }

        public double Azimuth { get; set; }

        public UnityEngine.Vector3 C0 { get; set; }
        public UnityEngine.Vector3 C1 { get; set; }
        public UnityEngine.Vector3 C2 { get; set; }
        public UnityEngine.Vector3 C3 { get; set; }
        
        public UnityEngine.Texture2D Texture { get; set; }

        public void CreatePlaneFromCorners()
        {
            // Vertices go in as C0, C1, C3, C2, so triangles 0-1-2 and 0-2-3 split the quad along
            // the C0 to C3 diagonal.
            Trimesh.AddVertex(C0);
            Trimesh.AddVertex(C1);
            Trimesh.AddVertex(C3);
            Trimesh.AddVertex(C2);

            Trimesh.AddTriangle(0, 1, 2);
            Trimesh.AddTriangle(0, 2, 3);

            // Location must be set before the rotations below, which all use it as the centre.
            Location = C2;

            Azimuth = Services.VectorCalculations.CalculateAzimuth(C2, C0);

            // Rotation is about C2, so v2 equals C2 with only its x and y truncated to whole
            // numbers.
            UnityEngine.Vector3 v0 = RotateLocation(C0, Location, -Azimuth);
            UnityEngine.Vector3 v1 = RotateLocation(C1, Location, -Azimuth);
            UnityEngine.Vector3 v2 = RotateLocation(C2, Location, -Azimuth);
            UnityEngine.Vector3 v3 = RotateLocation(C3, Location, -Azimuth);
            this.uvLocations = new[] { v0, v1, v3, v2 };
        }

        /// <summary>
        /// Callers pass -Azimuth and this negates it again, so points turn by +Azimuth about the
        /// centre; the int casts truncate x and y toward zero, e.g. 12.9 to 12 and -12.9 to -12.
        /// </summary>
        private static UnityEngine.Vector3 RotateLocation(UnityEngine.Vector3 pointToRotate, UnityEngine.Vector3 centerPoint, double azimuth)
        {
            double cosAngle = System.Math.Cos(-azimuth);
            double sinAngle = System.Math.Sin(-azimuth);
            return new UnityEngine.Vector3
            {
                x = (int)( cosAngle * (pointToRotate.x - centerPoint.x) - sinAngle * (pointToRotate.y - centerPoint.y) + centerPoint.x),
                y = (int)( sinAngle * (pointToRotate.x - centerPoint.x) + cosAngle * (pointToRotate.y - centerPoint.y) + centerPoint.y),
                z = pointToRotate.z
            };
        }

        public UnityEngine.Vector2 GetUV(UnityEngine.Vector3 v)
        {
            UnityEngine.Vector3 rotatedV = RotateLocation(v, Location, -Azimuth);

            // Example: rotated C0 (0,10), C1 (20,10) and C3 (0,0) give width 20 and height 10, so
            // a rotated point (5,5) maps to UV (0.25, 0.5).
            double width = uvLocations[1].x - uvLocations[0].x;
            double height = uvLocations[0].y - uvLocations[2].y;

            // Spans at or below 0.0001, including negative ones, become 1 to avoid dividing by
            // zero.
            if (width <= UnityEngine.Mathf.Abs(0.0001f))
            {
                width = 1;
            }

            if (height <= UnityEngine.Mathf.Abs(0.0001f))
            {
                height = 1;
            }

            return new UnityEngine.Vector2((float)((rotatedV.x - uvLocations[0].x) / width), (float)((rotatedV.y - uvLocations[2].y) / height));
        }
    }
}
