using System;
using System.Globalization;
using System.Threading.Tasks;
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Objects;
using Unity.Mathematics;
using static Talneto.LanraTix.Geology.Core.Processors.Converters.DomainTransformations;
using Talneto.LanraTix.Geology.Core.Processors.Converters;

namespace Talneto.LanraTix.Geology.Core.Processors.Import
{
    /// <summary>
    /// Maps the entity domain type (case-insensitive) to a concrete surface class and geological
    /// type; unknown or missing types become a generic surface.
    /// </summary>
    internal static class SurfaceFactory
    {
        public static Task<Surface> Create(IRepositoryBlob blob)
        {
            return blob.FromEntityBlob(delegate(Entity entity)
            {
                Surface surface1;
                switch (entity.DomainType?.ToLowerInvariant())
                {
                    case "horizon":
                        surface1 = new Horizon(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Horizon;
                        break;
                    case "fault":
                        surface1 = new Fault(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Fault;
                        break;
                    case "anti-collision-plane":
                        surface1 = new AntiCollisionPlane(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.AntiCollisionPlane;
                        break;
                    case "vertical-cross-section":
                        CrossSection crossSection = new CrossSection(id: entity.Id);
                        crossSection.SurfaceType = GeologicalType.VerticalCrossSection;
                        // Texture range defaults to 0..1; it is replaced only when both ZMin and
                        // ZMax are present and parse, so a lone ZMin is ignored.
                        double2 range = new double2(0d, 1d);
                        // The metadata is parsed with the invariant number format.
                        if (DomainTransformations.TryGetMetadata(entity, key: "ZMin", out string zMin) && double.TryParse(zMin, NumberStyles.Float, CultureInfo.InvariantCulture, out double z))
                        {
                            if (DomainTransformations.TryGetMetadata(entity, key: "ZMax", out string zMax1) && double.TryParse(zMax1, NumberStyles.Float, CultureInfo.InvariantCulture, out double z2))
                            {
                                range = new double2(z, z2);
                            }
                        }

                        crossSection.PolylineSet.TextureMinMax = range;
                        surface1 = crossSection;
                        break;
                    case "microseismic":
                    // "point set" is an alias handled the same as "microseismic".
                    case "point set":
                        surface1 = new MicroSeismic(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.MicroSeismic;
                        break;
                    case "boundary":
                    // "polyline set" is an alias handled the same as "boundary".
                    case "polyline set":
                        surface1 = new Boundary(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Boundary;
                        break;
                    case "outcrop":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Outcrop;
                        break;
                    case "unconformity":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Unconformity;
                        break;
                    case "intrusion":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Intrusion;
                        break;
                    case "zone":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Zone;
                        break;
                    case "fluid-contact":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.FluidContact;
                        break;
                    case "volume-map":
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.VolumeMap;
                        break;
                    default:
                        surface1 = new GenericSurface(id: entity.Id);
                        surface1.SurfaceType = GeologicalType.Generic;
                        break;
                }

                DomainTransformations.TryGetMetadata(entity, key: "TextureId", out string textureId);
                // Assigned whether or not the key exists, so a missing key sets whatever
                // TryGetMetadata leaves in the out value.
                surface1.TextureId = textureId;
                // Triangulate is only ever switched on here; "false" or an unparsable value leaves
                // the surface's existing setting.
                if (DomainTransformations.TryGetMetadata(entity, key: "triangulate", out string triangulate) && bool.TryParse(triangulate, out bool flag) && flag)
                {
                    surface1.Triangulate = true;
                }

                return surface1;
            });
        }
    }
}
