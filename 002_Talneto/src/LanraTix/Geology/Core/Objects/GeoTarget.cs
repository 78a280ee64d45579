/*
 * Describes a target item whose geometry comes from a pluggable shape: GeoTarget delegates its
 * information entries to Shape, and each shape class adds its own name and dimensions and converts
 * its angles into a rotation vector in degrees. The point shape has no dimensions and a zero
 * rotation; the rectangular and circular shapes list every parameter, each tagged with a property
 * template name.
 */
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.Objects;
using System;
using System.Collections.Generic;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    public class GeoTarget : Item, IGeoTarget
    {
        /// <summary>
        /// Must be assigned before GetInformation is called, since that method calls into it
        /// without a null check.
        /// </summary>
        public GeoTargetShapeBase Shape { get; set; }
        
        public GeoTarget(ItemId id) : base(id)
        {
        }

        /// <summary>
        /// Base entries come first, then whatever the shape adds.
        /// </summary>
        public override List<IInformationItem> GetInformation()
        {
            List<IInformationItem> items = base.GetInformation();

            Shape.AddInformation(items);

            return items;
        }
    }

    [Serializable]
    public abstract class GeoTargetShapeBase
    {
        public abstract string ShapeToText();
        public abstract UnityEngine.Vector3 GetRotation();

        /// <summary>
        /// Adds the shape's text first; the overrides call this before appending their own entries,
        /// so 'Shape' leads the shape's part of the list.
        /// </summary>
        public virtual void AddInformation(List<IInformationItem> informationItems)
        {
            informationItems.Add(new InformationItemText
            {
                Name = "Shape",
                Text = ShapeToText()
            });
        }
    }

    [Serializable]
    public class GeoTargetPoint : GeoTargetShapeBase
    {
        public override string ShapeToText()
        {
            return "Point";
        }

        /// <summary>
        /// A point has no orientation, so it returns the zero vector.
        /// </summary>
        public override UnityEngine.Vector3 GetRotation()
        {
            return new UnityEngine.Vector3();
        }
    }

    [Serializable]
    public class GeoTargetRectangular : GeoTargetShapeBase
    {
        public float HalfLength { get; set; }
        public float HalfWidth { get; set; }
        public float Thickness { get; set; }
        /// <summary>
        /// The angle properties are treated as radians by GetRotation, which converts them to
        /// degrees.
        /// </summary>
        public float DipAngle { get; set; }
        public float DipAzimuth { get; set; }
        public float Rotation { get; set; }

        public override string ShapeToText()
        {
            return "Rectangular";
        }

        /// <summary>
        /// Packs dip angle into x, rotation into y and dip azimuth into z, each converted from
        /// radians to degrees; for example DipAngle 0.5236 becomes about 30.
        /// </summary>
        public override UnityEngine.Vector3 GetRotation()
        {
            return new UnityEngine.Vector3((float)(DipAngle * 180 / Math.PI),
                (float)(Rotation * 180 / Math.PI), (float)(DipAzimuth * 180 / Math.PI));
        }

        /// <summary>
        /// Appends six entries after the shape name in a fixed order, tagging lengths with
        /// distance, thickness with depth and angles with dip, dip-azimuth or azimuth templates;
        /// values are passed as stored, without conversion here.
        /// </summary>
        public override void AddInformation(List<IInformationItem> informationItems)
        {
            base.AddInformation(informationItems);

            informationItems.Add(new InformationItemUnitValue
            {
                Name = "HalfLength",
                Value = HalfLength,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Distance.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "HalfWidth",
                Value = HalfWidth,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Distance.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Thickness",
                Value = Thickness,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Depth.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAngle",
                Value = DipAngle,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Dip.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAzimuth",
                Value = DipAzimuth,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.DipAzimuth.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Rotation",
                Value = Rotation,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Azimuth.Name
            });
        }
    }

    [Serializable]
    public class GeoTargetCircular : GeoTargetShapeBase
    {
        public float Radius { get; set; }
        public float Thickness { get; set; }
        public float DipAngle { get; set; }
        public float DipAzimuth { get; set; }

        public override string ShapeToText()
        {
            return "Circular";
        }

        /// <summary>
        /// Same layout as the rectangular shape but with y fixed at 0, since this shape has no
        /// Rotation property; for example DipAzimuth π becomes 180 in z.
        /// </summary>
        public override UnityEngine.Vector3 GetRotation()
        {
            return new UnityEngine.Vector3((float)(DipAngle * 180 / Math.PI), 0,
                (float)(DipAzimuth * 180 / Math.PI));
        }

        /// <summary>
        /// Adds radius, thickness, dip angle and dip azimuth after the shape name; values are
        /// reported as stored, so DipAngle stays in the unit GetRotation reads as radians.
        /// </summary>
        public override void AddInformation(List<IInformationItem> informationItems)
        {
            base.AddInformation(informationItems);

            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Radius",
                Value = Radius,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Distance.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Thickness",
                Value = Thickness,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Depth.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAngle",
                Value = DipAngle,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.Dip.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAzimuth",
                Value = DipAzimuth,
                PropertyTemplateName = Talneto.LanraTix.Platform.Core.PropertyTemplates.JewelPropertyTemplate.DipAzimuth.Name
            });
        }
    }
}
