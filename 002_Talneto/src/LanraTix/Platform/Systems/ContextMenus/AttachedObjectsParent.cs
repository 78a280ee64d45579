/*
 * Makes the windows attached to a Selectable follow that Selectable's visibility. Initialize
 * stores the Selectable and subscribes once to its item view model's PropertyChanged. Each
 * ActiveSelf change then runs a visibility transition on every attached child that has a
 * WindowVisibilityHandler and is currently visible. The subscription is removed in OnDestroy.
 */
using System.ComponentModel;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Systems.ContextMenus
{
    /// <summary>
    /// Class to see which children are using this as attach nodes.
    /// We can use this class to check if the items should be visible or not.
    /// </summary>
    public class AttachedObjectsParent : MonoBehaviour, IDontDestroyOnGeoModelUpdate
    {
        public Selectable Selectable { get; private set; }

        private IItemViewModel m_itemViewModel;
        /// <summary>
        /// Prevents a second subscription on repeated Initialize calls, and stops OnDestroy from
        /// unsubscribing when no item view model was found.
        /// </summary>
        private bool m_listeningToViewModel;

        private void OnDestroy()
        {
            if (m_listeningToViewModel)
                m_itemViewModel.PropertyChanged -= OnViewModelChanged;
        }

        public void Initialize(Selectable selectable)
        {
            Selectable = selectable;

            if (!m_listeningToViewModel)
                ListenToViewModel();
        }

        private void ListenToViewModel()
        {
            if (Selectable.TryGetViewModel(out var viewModel))
            {
                // A view model that is not an IItemViewModel leaves the flag false, so the next
                // Initialize call tries again.
                m_itemViewModel = viewModel as IItemViewModel;
                if (m_itemViewModel != null)
                {
                    m_itemViewModel.PropertyChanged += OnViewModelChanged;
                    m_listeningToViewModel = true;
                }
            }
        }

        private void OnViewModelChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(m_itemViewModel.ActiveSelf))
                AnimateChildVisibility(m_itemViewModel.ActiveSelf);
        }

        private void AnimateChildVisibility(bool value)
        {
            foreach (var child in Selectable.AttachChildren)
            {
                // Only children whose window is currently visible are animated. Hidden attached
                // windows stay hidden either way.
                if (child.gameObject.TryGetComponent<WindowVisibilityHandler>(out var windowVisibilityHandler)
                    && windowVisibilityHandler.IsVisible)
                {
                    // When showing, the window is first snapped to hidden so that the transition
                    // plays from hidden to visible.
                    if (value)
                        windowVisibilityHandler.TransitionToVisibility_Instant(false);

                    windowVisibilityHandler.TransitionToVisibility(value);
                }
            }
        }
    }
}
