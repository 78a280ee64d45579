/*
 * Binds annotation view models to GameObjects using only the behavior of the generic view model
 * connection base.
 */
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.ViewModels;

namespace Talneto.LanraTix.Platform.Unity.Connections
{
    public class AnnotationViewModelConnection : ViewModelConnection<AnnotationViewModel>
    {
    }
}
