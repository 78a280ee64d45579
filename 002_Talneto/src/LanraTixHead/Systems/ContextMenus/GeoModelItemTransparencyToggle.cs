/*
 * Toggle that flips a selected item's Transparent flag through ViewModelPropertyController and
 * mirrors that flag on the button. The click only writes the value; the button updates when the
 * view model reports the Transparent change, and OnTargetSet sets the initial state.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelItemTransparencyToggle : GeoModelItemToggle<IItemViewModel>
    {
        protected override void OnClicked()
        {
            ViewModelPropertyController.SetValue(ViewModel, nameof(ViewModel.Transparent), !ViewModel.Transparent);
        }
        
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IItemViewModel.Transparent))
            {
                SetToggle(ViewModel.Transparent);
            }
        }
        
        protected override void OnTargetSet(Selectable selectable)
        {
            base.OnTargetSet(selectable);

            if (!isButtonSuitable)
            {
                return;
            }

            SetToggle(ViewModel.Transparent);
        }
    }
}
