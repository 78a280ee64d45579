/*
 * Imports a point set as a surface through the shared surface import pipeline. ReadSurface reads
 * the buffered points as Vector3 values, copies them into the surface's point set and reports the
 * point-set representation.
 */
using Talneto.LanraTix.Client.Data.Repository;
using Talneto.LanraTix.Data.Domain;
using Talneto.LanraTix.Data.Geometry.Unity;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Platform.Core.Cloud.Processors;
using Talneto.LanraTix.Platform.Core.Cloud.Repository;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Geology.Core.Processors.Import
{
    internal sealed class PointSetImportProcessor : SurfaceImportProcessorBase<PointSetT>
    {
        #region Overrides of BufferProcessorBase<PointSetT,Surface>

        protected override async Task<Representation> ReadSurface(Surface surface, IRepositoryBlob blob)
        {
            var data = await blob.ReadBuffered(PointSet.GetRootAsPointSet);
            surface.PointSet.Set(data.GetPointsAs<Vector3>().ToArray());
            return Representation.POINTSET;
        }
        #endregion
    }
}
