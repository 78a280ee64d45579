/*
 * A grid cell for one item view model: a colour swatch, a visibility toggle that writes
 * ActiveSelf, and an item toggle that selects the matching scene object in the inspector. The item
 * toggle shows whether this row's view model is the current selection, and it clears when the
 * cached Selectable reports deselection. The Selectable is looked up lazily through the project's
 * game object lookup on the first click and then cached. ViewModelCollection injects each cell and
 * then calls SetViewModel on it.
 */
using System.ComponentModel;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;
using UnityEngine.UI;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;
using UnlimitedScrollUI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class ViewModelExplorerItem : ViewModelExplorerBase<IItemViewModel>, ICell
    {
        [SerializeField] private Image m_colorImage;
        
        /// <summary>
        /// Cached scene Selectable for this row's view model; null until TryGetSelectable finds it.
        /// </summary>
        private Selectable m_selectable;

        /// <summary>
        /// The empty override skips the base Awake, so this row neither subscribes to project view
        /// model events nor binds in Awake; binding comes from SetViewModel or OnEnable.
        /// </summary>
        protected override void Awake()
        {
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (m_selectable != null)
            {
                m_selectable.OnDeselected -= OnDeselected;
            }

            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;
            ViewModel.PropertyChanged -= OnPropertyChanged;
        }

        protected override void InitializeViewModel(IItemViewModel viewModel)
        {
            base.InitializeViewModel(viewModel);
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            // This handler is private to this class and separate from the base one, so both run on
            // every property change.
            viewModel.PropertyChanged += OnPropertyChanged;
            // Sets the item toggle from the selection that already exists.
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
            // Fakes a Color change so the swatch gets its initial colour.
            OnPropertyChanged(null, new PropertyChangedEventArgs(nameof(IGameObjectViewModel.Color)));
        }

        protected override void OnButtonClicked()
        {
            // Writes the opposite of the toggle's current state: a toggle that is on writes false;
            // the toggle itself then updates through the base ActiveSelf handler.
            m_viewModel.SetAndSyncValue("ActiveSelf", !m_visibilityToggle.IsToggledOn);
        }

        protected override void OnItemClicked()
        {
            // Does nothing when no scene object exists for this view model.
            if (TryGetSelectable(out var selectable))
            {
                m_explorerService.SelectInInspector(new InspectorSelectable{Selectable = selectable});
            }
        }

        protected override void OnViewModelRemoved(object sender, ViewModelSynchEventArgs e)
        {
            if (m_explorerService.SelectedInspectorItem is InspectorSelectable inspectorSelectable)
            {
                // If the selected object is this row's item, matched by ItemId, the inspector
                // selection is cleared before the row goes.
                if (inspectorSelectable.Selectable.IsViewModel &&
                    inspectorSelectable.Selectable.ConnectedViewModel is IItemViewModel selectedViewModel &&
                    selectedViewModel.Item.ItemId == m_viewModel.Item.ItemId)
                {
                    m_explorerService.SelectInInspector(null);
                }
            }
            // The row is destroyed whichever view model was removed.
            Destroy(gameObject);
        }

        private void OnInspectorItemSelected(InspectorSelection explorerSelection)
        {
            // Compares the connected view model by reference with this row's model.
            bool isThis = (explorerSelection is InspectorSelectable inspectorSelectable) &&
                          (inspectorSelectable.Selectable != null) &&
                          (inspectorSelectable.Selectable.IsViewModel) &&
                          (inspectorSelectable.Selectable.ConnectedViewModel == m_viewModel);
            m_itemToggle.SetToggle(isThis);
        }

        private void OnDeselected()
        {
            m_itemToggle.SetToggle(false);
        }

        private bool TryGetSelectable(out Selectable selectable)
        {
            // Returns the cached Selectable when there is one; otherwise it tries the lookup once
            // more.
            selectable = m_selectable;
            if (selectable == null)
            {
                var gameObject = m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(m_viewModel);
                if (gameObject != null)
                {
                    selectable = gameObject.GetComponent<Selectable>();
                    // Subscribes to deselection only when the Selectable is first cached, so the
                    // handler is added once.
                    selectable.OnDeselected += OnDeselected;
                    // Brings the item toggle in line with the object's current selection state.
                    m_itemToggle.SetToggle(selectable.IsSelected);
                    m_selectable = selectable;
                }
            }

            return m_selectable != null;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Color changes update the swatch; ActiveSelf is handled by the base class.
            if (e.PropertyName == nameof(IGameObjectViewModel.Color))
            {
                m_colorImage.color = ViewModel.Color;
            }
        }

        public void OnBecomeVisible(ScrollerPanelSide side)
        {
        }

        public void OnBecomeInvisible(ScrollerPanelSide side)
        {
        }

        /// <summary>
        /// Zenject placeholder factory for creating rows with their dependencies injected.
        /// </summary>
        public class Factory : PlaceholderFactory<ViewModelExplorerItem>
        {
        }
    }
}
