/*
 * Opens and closes a grid filtering menu with animated sequences, and shows as the toggle state
 * whether the grid's filter exists and is active. On each target set it shows the button only for
 * grids with a discrete property, passes the grid view model and its connection to the menu, and
 * moves its PropertyChanged subscription to the current grid view model.
 */
using System.ComponentModel;
using Talneto.LanraTix.Geology.Unity.Application;
using DG.Tweening;
using UnityEngine;
using Zenject;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Selection;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class Grid3DFilteringButton : ContextMenuToggleBase<ContextMenuHead_Grid3D>
    {
        [SerializeField]
        private Grid3DFilteringMenu m_filteringMenu;
        [SerializeField]
        private CanvasGroup m_canvasGroup;
        [SerializeField]
        protected GameObject m_parent;
        private AnimationSettings m_animationSettings;
        private Sequence m_openCloseSequence;
        private bool m_isPanelOpen;
        private Grid3DViewModel m_gridViewModel;

        [Inject]
        private void Construct(AnimationSettings animationSettings)
        {
            m_animationSettings = animationSettings;
        }

        protected override void Awake()
        {
            base.Awake();
            // Starts hidden and fully transparent to match m_isPanelOpen being false.
            m_canvasGroup.gameObject.SetActive(false);
            m_canvasGroup.alpha = 0f;
        }

        protected override void OnDestroy()
        {
            if (m_gridViewModel != null)
                m_gridViewModel.PropertyChanged -= OnPropertyChanged;
        }

        protected override void OnClicked()
        {
            // Stops any running sequence first, so an open and a close never animate the same
            // panel at once.
            m_openCloseSequence?.Kill();
            
            if (m_isPanelOpen)
            {
                m_openCloseSequence = m_animationSettings.ClosePanelAnimation(m_filteringMenu.transform, m_canvasGroup, false);
                // The flag flips at once, not when the animation ends, so a quick second click
                // reverses it.
                m_isPanelOpen = false;
                return;
            }

            m_openCloseSequence = m_animationSettings.OpenPanelAnimation(m_filteringMenu.transform, m_canvasGroup, false, 1);
            m_isPanelOpen = true;
        }

        protected override void OnTargetSet(Selectable selectable)
        {
            // Shown only when at least one grid property is discrete; the menu and toggle are
            // still set up either way.
            m_parent.SetActive(m_contextMenu.GridViewModel.Properties.Any(x => x.Property.IsDiscrete));
            m_filteringMenu.SetFilters(m_contextMenu.GridViewModel, m_contextMenu.TargetSelectable.GetComponentInParent<Grid3DViewModelConnection>());
            SetToggle(m_contextMenu.GridViewModel.GridFilter != null && m_contextMenu.GridViewModel.GridFilter.IsGridFilterActive);
            // The previous model is released before the current one is subscribed.
            if (m_gridViewModel != null)
                m_gridViewModel.PropertyChanged -= OnPropertyChanged;
            m_gridViewModel = m_contextMenu.GridViewModel;
            m_gridViewModel.PropertyChanged += OnPropertyChanged;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only GridFilter changes matter; the state is read from the context menu's current
            // grid view model, not from sender.
            if (e.PropertyName == nameof(m_contextMenu.GridViewModel.GridFilter))
            {
                SetToggle(m_contextMenu.GridViewModel.GridFilter != null && m_contextMenu.GridViewModel.GridFilter.IsGridFilterActive);
            }
        }
    }
}
