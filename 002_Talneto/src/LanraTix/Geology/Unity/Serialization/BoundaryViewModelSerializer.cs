/*
 * Serializes boundary view models by handing all surface state to
 * SurfaceViewModelSerializerHelper, since a boundary adds no fields of its own. A second
 * serializer lets data stored as a GenericSurfaceViewModelDto be read back into a
 * BoundaryViewModel.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Serialization;
using Talneto.LanraTix.Platform.Unity.Serialization.Serializers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using System;
using System.Text;

namespace Talneto.LanraTix.Geology.Unity.Serialization
{
    public class BoundaryViewModelSerializer : ISerializer<BoundaryViewModel, BoundaryViewModelDto>
    {
        public void Convert(BoundaryViewModel data, BoundaryViewModelDto dto)
        {
            new SurfaceViewModelSerializerHelper().Convert(data, dto);
        }
        public void ConvertBack(BoundaryViewModel data, BoundaryViewModelDto dto)
        {
            new SurfaceViewModelSerializerHelper().ConvertBack(data, dto);
        }
    }

    /// <summary>
    /// This empty subclass stores boundary data under its own DTO type while reusing every
    /// SurfaceViewModelDto field.
    /// </summary>
    [Serializable]
    public class BoundaryViewModelDto : SurfaceViewModelDto
    {
    }

    public class BoundaryViewModelSerializerBWC : ISerializer<BoundaryViewModel, GenericSurfaceViewModelDto>
    {
        public void Convert(BoundaryViewModel data, GenericSurfaceViewModelDto dto)
        {
        }
        public void ConvertBack(BoundaryViewModel data, GenericSurfaceViewModelDto dto)
        {
            new SurfaceViewModelSerializerHelper().ConvertBack(data, dto);
        }
    }
}
