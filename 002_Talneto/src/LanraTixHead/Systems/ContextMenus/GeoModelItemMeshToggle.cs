/*
 * Context-menu toggle that flips the MeshWireframe property of the target's view model through
 * ViewModelPropertyController and mirrors that property in its visuals.
 */
using Assets.Talneto.LanraTixPlatform.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Systems.ContextMenus;
using System.ComponentModel;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelItemMeshToggle : GeoModelItemToggle<IMeshWireFrameItemViewModel>
    {
        protected override void OnClicked()
        {
            ViewModelPropertyController.SetValue(ViewModel, nameof(ViewModel.MeshWireframe), !ViewModel.MeshWireframe);
        }

        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The visuals update only from this property-change notification, not from the click
            // itself.
            if (e.PropertyName == nameof(ViewModel.MeshWireframe))
            {
                SetToggle(ViewModel.MeshWireframe);
            }
        }

        protected override void OnTargetSet(Selectable selectable)
        {
            base.OnTargetSet(selectable);

            // When the target is not suitable, the view model is not read and the toggle keeps its
            // previous visuals.
            if (!isButtonSuitable)
                return;

            SetToggle(ViewModel.MeshWireframe);
        }
    }
}
