/*
 * Maps an anti-collision plane view model to and from a serializable DTO. Convert stores each of
 * the plane's two wellbores by its ItemId and then lets SurfaceViewModelSerializerHelper copy the
 * shared surface fields. ConvertBack resolves those ids through the project view model and then
 * restores the surface fields. A separate admin serializer reuses the generic
 * AdminViewModelSerializer for the same view model.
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
    public class AntiCollisionPlaneAdminViewModelSerializer : AdminViewModelSerializer<AntiCollisionPlaneViewModel> { }
    public class AntiCollisionPlaneViewModelSerializer : ISerializer<AntiCollisionPlaneViewModel, AntiCollisionPlaneViewModelDto>
    {
        public void Convert(AntiCollisionPlaneViewModel data, AntiCollisionPlaneViewModelDto dto)
        {
            // The cast throws InvalidCastException if the view model wraps anything other than an
            // AntiCollisionPlane.
            var item = ((Core.Objects.AntiCollisionPlane)data.Item);
            // A missing wellbore is written as an empty id rather than as null.
            dto.FirstWellBoreItemId = item.FirstWellBore != null ? item.FirstWellBore.ItemId : string.Empty;
            dto.SecondWellBoreItemId = item.SecondWellBore != null ? item.SecondWellBore.ItemId : string.Empty;
            new SurfaceViewModelSerializerHelper().Convert(data, dto);
        }
        public void ConvertBack(AntiCollisionPlaneViewModel data, AntiCollisionPlaneViewModelDto dto)
        {
            var projectService = ServiceContainer.Instance.GetService<IProjectService>();
            var item = ((Core.Objects.AntiCollisionPlane)data.Item);
            // The wellbores must already be present in the project view model when this runs. When
            // the lookup returns null, the ?. yields null and the plane's wellbore is cleared.
            item.FirstWellBore = (Core.Objects.Interfaces.IWellBore)projectService.ProjectViewModel.GetViewModel(dto.FirstWellBoreItemId)?.Item;
            item.SecondWellBore = (Core.Objects.Interfaces.IWellBore)projectService.ProjectViewModel.GetViewModel(dto.SecondWellBoreItemId)?.Item;
            new SurfaceViewModelSerializerHelper().ConvertBack(data, dto);
        }
    }

    [Serializable]
    public class AntiCollisionPlaneViewModelDto : SurfaceViewModelDto
    {
        public string FirstWellBoreItemId;
        public string SecondWellBoreItemId;
    }
}
