/*
 * Keeps the GameObject linked to an admin view model in step with it: ActiveSelf changes are
 * pushed to the object and Name changes rename it, before the base handler processes the same
 * change.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Utils;
using Talneto.LanraTix.Platform.Unity.ViewModels;

namespace Talneto.LanraTix.Platform.Unity.Connections
{ 
    public class AdminViewModelConnection: ViewModelConnection<IAdminViewModel>
    {
        protected override void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var viewModel = (IGameObjectViewModel) sender;
            
            switch (propertyChangedEventArgs.PropertyName)
            {
                case nameof(IGameObjectViewModel.ActiveSelf):
                    PushActiveSelfToGameObject();
                    break;
                case nameof(IGameObjectViewModel.Name):
                    gameObject.name = viewModel.Name;
                    break;
            }

            base.ViewModelOnPropertyChanged(sender, propertyChangedEventArgs);
        }

        public override async Task TransitionActiveSelf(bool active, float time)
        {
            // No visual transition is played; it only waits slightly less than the requested time,
            // for example 0.45 seconds for 0.5.
            await TaskUtils.WaitTime(time - 0.05f);
        }
    }
}
