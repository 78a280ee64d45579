/*
 * Describes an elliptical geologic target by two semi-axes, a thickness and three orientation
 * angles, and plugs into the shape base class through overrides. GetRotation turns the stored
 * angles from radians into a vector of degrees. AddInformation appends one unit-tagged display
 * item per dimension after the base class's own items.
 */
using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Objects
{
    /// <summary>
    /// This class represents a geologic targeting tool that has an Elliptical shape.
    /// </summary>
    [Serializable]
    public class GeoTargetElliptical : GeoTargetShapeBase
    {
        /// <summary>
        /// Shown under the Distance property template by AddInformation, like SemiMinor.
        /// </summary>
        public float SemiMajor { get; set; }
        
        public float SemiMinor { get; set; }
        
        /// <summary>
        /// Shown under the Depth template rather than Distance.
        /// </summary>
        public float Thickness { get; set; }
        
        /// <summary>
        /// GetRotation treats this as radians and converts it to degrees for the x component.
        /// </summary>
        public float DipAngle { get; set; }
        
        /// <summary>
        /// GetRotation treats this as radians and converts it to degrees for the z component.
        /// </summary>
        public float DipAzimuth { get; set; }
        
        /// <summary>
        /// GetRotation treats this as radians and converts it to degrees for the y component.
        /// </summary>
        public float Rotation { get; set; }

        /// <inheritdoc />
        public override string ShapeToText()
        {
            return "Elliptical";
        }

        /// <inheritdoc />
        public override Vector3 GetRotation()
        {
            // The rotations to pass need to be in degrees, not radians.
            var vector3 = new Vector3(
                (float)((DipAngle * 180.0) / Math.PI),
                (float)((Rotation * 180.0) / Math.PI),
                (float)((DipAzimuth * 180.0) / Math.PI)
            );

            // Components are x = DipAngle, y = Rotation, z = DipAzimuth, each multiplied by 180/π;
            // for example, DipAngle 0.5236 gives 0.5236 × 180 / π ≈ 30 degrees.
            return vector3;
        }
        
        /// <inheritdoc />
        public override void AddInformation(List<IInformationItem> informationItems)
        {
            // The base class adds its items first, so these six follow them in the order written
            // here.
            base.AddInformation(informationItems);

            // Add the properties that we want to be displayed.
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "SemiMajor",
                Value = SemiMajor,
                PropertyTemplateName = JewelPropertyTemplate.Distance.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "SemiMinor",
                Value = SemiMinor,
                PropertyTemplateName = JewelPropertyTemplate.Distance.Name
            });
            informationItems.Add(new InformationItemUnitValue
            {
                Name = "Thickness",
                Value = Thickness,
                PropertyTemplateName = JewelPropertyTemplate.Depth.Name
            });
            // The angles are passed as stored, without the degree conversion that GetRotation
            // applies.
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
