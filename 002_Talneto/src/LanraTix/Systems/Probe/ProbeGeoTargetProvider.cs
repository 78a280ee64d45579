/*
 * Builds tooltip fields for a geo target. The instant method shifts the target location by the
 * scaling service's world offset and formats each axis. It also adds the shape's name. It then
 * tests the shape against each concrete shape class and passes the same dictionary to the matching
 * helper, which adds that shape's measurements. Helpers write through the indexer, so a key that
 * is already present is overwritten rather than duplicated. Long calculation is not supported.
 */
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Core.Objects.Interfaces;
using Talneto.LanraTix.Platform.Core.PropertyTemplates;
using Talneto.LanraTix.Platform.Unity.Extensions;
using System;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

namespace Talneto.LanraTix.Systems.Probe
{
    public class ProbeGeoTargetProvider : ProbeInfoProvider, IProbeInfoProvider
    {
        /// <summary>
        /// Must be set before ProvideProbeInfo_Instant runs, because that method dereferences it
        /// and its Shape without a null check.
        /// </summary>
        public IGeoTarget GeoTarget { get; set; }


        public event Action InfoProviderUpdated;

        public int ProbeInfoIndex => 3;

        public bool RequiresLongCalculation => false;

        public Dictionary<string, string> ProvideProbeInfo_Instant()
        {
            // Location plus this offset gives the displayed coordinates. For example, Location.x
            // 100 with offset.x 500000 becomes an easting of 500100 before unit formatting.
            var worldOffset = m_scalingService.GetWorldOffset();

            var easting = GeoTarget.Location.x + worldOffset.x;
            var northing = GeoTarget.Location.y + worldOffset.y;
            var tvdss = GeoTarget.Location.z + worldOffset.z;

            string shape = GeoTarget.Shape.ShapeToText();

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["Easting"] = m_unitSystemService.ToDisplayString(easting, JewelPropertyTemplate.Distance.Name);
            dict["Northing"] = m_unitSystemService.ToDisplayString(northing, JewelPropertyTemplate.Distance.Name);
            // TVD-SS uses the Depth template while Easting and Northing use Distance, so the
            // vertical value can be shown in a different unit.
            dict["TVD-SS"] = m_unitSystemService.ToDisplayString(tvdss, JewelPropertyTemplate.Depth.Name);
            dict["Shape"] = shape;

            // Each type test runs on its own. When no shape class matches, only the four base keys
            // are returned.
            if (GeoTarget.Shape is GeoTargetPoint point) AddPointShapeInfo(point, dict);
            if (GeoTarget.Shape is GeoTargetRectangular rectangular) AddRectangleShapeInfo(rectangular, dict);
            if (GeoTarget.Shape is GeoTargetCircular circular) AddCircularShapeInfo(circular, dict);
            if (GeoTarget.Shape is GeoTargetElliptical elliptical) AddEllipticalShapeInfo(elliptical, dict);
            if (GeoTarget.Shape is GeoTargetIrregular irregular) AddIrregularShapeInfo(irregular, dict);

            return dict;
        }

        /// <summary>
        /// Throws NotSupportedException; RequiresLongCalculation is false, so only the instant
        /// method applies.
        /// </summary>
        public Dictionary<string, string> ProvideProbeInfo_LongCalculation(Action<Dictionary<string, string>> probeInfoCallback, CancellationToken cancellationToken)
        {
            throw new NotSupportedException();
        }

        private void AddPointShapeInfo(GeoTargetPoint point, Dictionary<string, string> infoDict)
        {
            // Not really necessary as there's no extra info for points other than it's position which is already displayed
        }

        /// <summary>
        /// Adds six keys. Half length and half width use Distance, thickness uses Depth, dip angle
        /// uses Dip, dip azimuth uses DipAzimuth and rotation uses the Azimuth template.
        /// </summary>
        private void AddRectangleShapeInfo(GeoTargetRectangular rectangular, Dictionary<string, string> infoDict)
        {
            float halfLength = rectangular.HalfLength;
            float halfWidth = rectangular.HalfWidth;
            float thickness = rectangular.Thickness;
            float dipAngle = rectangular.DipAngle;
            float dipAzimuth = rectangular.DipAzimuth;
            float rotation = rectangular.Rotation;

            infoDict["HalfLength"] = m_unitSystemService.ToDisplayString(halfLength, JewelPropertyTemplate.Distance.Name);
            infoDict["HalfWidth"] = m_unitSystemService.ToDisplayString(halfWidth, JewelPropertyTemplate.Distance.Name);
            infoDict["Thickness"] = m_unitSystemService.ToDisplayString(thickness, JewelPropertyTemplate.Depth.Name);
            infoDict["DipAngle"] = m_unitSystemService.ToDisplayString(dipAngle, JewelPropertyTemplate.Dip.Name);
            infoDict["DipAzimuth"] = m_unitSystemService.ToDisplayString(dipAzimuth, JewelPropertyTemplate.DipAzimuth.Name);
            infoDict["Rotation"] = m_unitSystemService.ToDisplayString(rotation, JewelPropertyTemplate.Azimuth.Name);
        }

        /// <summary>
        /// Circular targets get radius, thickness and the two dip values, but no rotation key.
        /// </summary>
        private void AddCircularShapeInfo(GeoTargetCircular circular, Dictionary<string, string> infoDict)
        {
            float radius = circular.Radius;
            float thickness = circular.Thickness;
            float dipAngle = circular.DipAngle;
            float dipAzimuth = circular.DipAzimuth;

            infoDict["Radius"] = m_unitSystemService.ToDisplayString(radius, JewelPropertyTemplate.Distance.Name);
            infoDict["Thickness"] = m_unitSystemService.ToDisplayString(thickness, JewelPropertyTemplate.Depth.Name);
            infoDict["DipAngle"] = m_unitSystemService.ToDisplayString(dipAngle, JewelPropertyTemplate.Dip.Name);
            infoDict["DipAzimuth"] = m_unitSystemService.ToDisplayString(dipAzimuth, JewelPropertyTemplate.DipAzimuth.Name);
        }

        /// <summary>
        /// Uses the same templates and keys as the rectangular helper, except that SemiMajor and
        /// SemiMinor replace HalfLength and HalfWidth.
        /// </summary>
        private void AddEllipticalShapeInfo(GeoTargetElliptical elliptical, Dictionary<string, string> infoDict)
        {
            float semiMajor = elliptical.SemiMajor;
            float semiMinor = elliptical.SemiMinor;
            float thickness = elliptical.Thickness;
            float dipAngle = elliptical.DipAngle;
            float dipAzimuth = elliptical.DipAzimuth;
            float rotation = elliptical.Rotation;

            infoDict["SemiMajor"] = m_unitSystemService.ToDisplayString(semiMajor, JewelPropertyTemplate.Distance.Name);
            infoDict["SemiMinor"] = m_unitSystemService.ToDisplayString(semiMinor, JewelPropertyTemplate.Distance.Name);
            infoDict["Thickness"] = m_unitSystemService.ToDisplayString(thickness, JewelPropertyTemplate.Depth.Name);
            infoDict["DipAngle"] = m_unitSystemService.ToDisplayString(dipAngle, JewelPropertyTemplate.Dip.Name);
            infoDict["DipAzimuth"] = m_unitSystemService.ToDisplayString(dipAzimuth, JewelPropertyTemplate.DipAzimuth.Name);
            infoDict["Rotation"] = m_unitSystemService.ToDisplayString(rotation, JewelPropertyTemplate.Azimuth.Name);
        }

        /// <summary>
        /// Irregular targets report orientation only; no size or thickness keys are added.
        /// </summary>
        private void AddIrregularShapeInfo(GeoTargetIrregular irregular, Dictionary<string, string> infoDict)
        {
           float dipAngle = irregular.DipAngle;
           float dipAzimuth = irregular.DipAzimuth;
           float rotation = irregular.Rotation;

           infoDict["DipAngle"] = m_unitSystemService.ToDisplayString(dipAngle, JewelPropertyTemplate.Dip.Name);
           infoDict["DipAzimuth"] = m_unitSystemService.ToDisplayString(dipAzimuth, JewelPropertyTemplate.DipAzimuth.Name);
           infoDict["Rotation"] = m_unitSystemService.ToDisplayString(rotation, JewelPropertyTemplate.Azimuth.Name);
        }
    }
}
