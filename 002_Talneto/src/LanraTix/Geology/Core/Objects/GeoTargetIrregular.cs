/*
 * Describes an irregular geologic target as a sequence of points plus three orientation angles,
 * overriding the shape base class in the same way as the elliptical target. GetRotation converts
 * the angles from radians to degrees. AddInformation appends a point count and the three angles
 * after the base class's items.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    /// <summary>
    /// This class represents a geologic targeting tool that has an Irregular shape.
    /// </summary>
    [Serializable]
    public class GeoTargetIrregular : GeoTargetShapeBase
    {
        /// <summary>
        /// May be null, in which case AddInformation reports zero points.
        /// </summary>
        public IEnumerable<Vector3> Points { get; set; }
        
        /// <summary>
        /// Read as radians by GetRotation.
        /// </summary>
        public float DipAngle { get; set; }
        
        public float DipAzimuth { get; set; }
        
        public float Rotation { get; set; }

        /// <inheritdoc />
        public override string ShapeToText()
        {
            return "Irregular";
        }

        /// <inheritdoc />
        public override Vector3 GetRotation()
        {
            // Order is x = DipAngle, y = Rotation, z = DipAzimuth, each multiplied by 180/π; for
            // example, Rotation π (≈3.1416) becomes 180 degrees.
            var vector3 = new Vector3(
                (float)((DipAngle * 180.0) / Math.PI), 
                (float)((Rotation * 180.0) / Math.PI), 
                (float)((DipAzimuth * 180.0) / Math.PI)
            );
            
            return vector3;
        }

        /// <inheritdoc />
        public override void AddInformation(List<IInformationItem> informationItems)
        {
            // Base items stay first. The point count is added as plain text, and Count() may walk
            // the whole sequence each time this runs.
            base.AddInformation(informationItems);

            // Add the properties that we want to be displayed.
            informationItems.Add(new InformationItemText
            {
                Name = "# Points",
                Text = (Points != null ? Points.Count() : 0).ToString()
            });
            // The angles go in as stored, without GetRotation's conversion to degrees.
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAngle", 
                Value = DipAngle, 
                PropertyTemplateName = JewelPropertyTemplate.Dip.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "DipAzimuth", 
                Value = DipAzimuth, 
                PropertyTemplateName = JewelPropertyTemplate.DipAzimuth.Name
            });
            // Rotation is tagged with the Azimuth template.
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Rotation", 
                Value = Rotation, 
                PropertyTemplateName = JewelPropertyTemplate.Azimuth.Name
            });
        }
    }
}
