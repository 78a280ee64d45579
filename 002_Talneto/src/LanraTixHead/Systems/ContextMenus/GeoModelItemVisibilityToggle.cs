/*
 * Toggle that shows or hides a selected item by flipping ActiveSelf through
 * ViewModelPropertyController; the button state follows the view model's change event and is set
 * once on target set.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelItemVisibilityToggle : GeoModelItemToggle<IItemViewModel>
    {
        protected override void OnClicked()
        {
            ViewModelPropertyController.SetValue(ViewModel, nameof(ViewModel.ActiveSelf), !ViewModel.ActiveSelf);
        }
        
        protected override void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IItemViewModel.ActiveSelf))
            {
                // Inverted: the toggle is on while the item is hidden, e.g. ActiveSelf false gives
                // SetToggle(true).
                SetToggle(!ViewModel.ActiveSelf);
            }
        }
        
        protected override void OnTargetSet(Selectable selectable)
        {
            base.OnTargetSet(selectable);

            if (!isButtonSuitable)
            {
                return;
            }
            
            SetToggle(!ViewModel.ActiveSelf);
        }
    }
}
