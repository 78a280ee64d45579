/*
 * Binds boundary view models, and separately generic surface view models, to the shared generic
 * admin serializer.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Serialization.Serializers;

namespace Talneto.LanraTix.Geology.Unity.Serialization
{
    public class BoundaryAdminViewModelSerializer : AdminViewModelSerializer<BoundaryViewModel> { }
    public class BoundaryAdminViewModelSerializerBWC : AdminViewModelSerializer<GenericSurfaceViewModel> { }
}
