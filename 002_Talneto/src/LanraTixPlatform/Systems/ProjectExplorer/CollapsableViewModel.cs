/*
 * An explorer row for one item view model that links to its scene object's Selectable once that
 * GameObject appears in the project's lookup. Its selection highlight follows the Selectable's
 * selected state. Its visibility toggle writes ActiveSelf through the view model, and clicking the
 * row selects the Selectable in the inspector. A search hides rows without children whose name
 * lacks the query, and the row destroys itself when its view model is removed.
 */
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class CollapsableViewModel : ViewModelExplorerBase<IItemViewModel>
    {
        public new class Factory : PlaceholderFactory<CollapsableViewModel>
        { }

        [SerializeField] Transform m_viewModelParent;
        [SerializeField] GameObject m_expandButton;

        CollapsableViewModel.Factory m_collapsableViewModel;
        /// <summary>
        /// Null until the GameObject for this view model is found. OnItemClicked passes whatever
        /// value it holds at that moment.
        /// </summary>
        Selectable m_connectedSelectable;

        [Inject]
        private void Construct(CollapsableViewModel.Factory collapsableViewModel)
        {
            m_collapsableViewModel = collapsableViewModel;
        }

        protected override void Awake()
        {
            base.Awake();
            m_explorerService.SearchRequested += OnSearchRequested;
            // Clearing prefab children means childCount is zero unless rows are added later, which
            // OnSearchRequested relies on.
            m_viewModelParent.DestroyChildren();
            m_expandButton.SetActive(false);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_explorerService.SearchRequested -= OnSearchRequested;

            if (m_connectedSelectable != null)
            {
                m_connectedSelectable.OnSelected -= OnSelected;
                // Both events call OnSelected, which reads IsSelected, so one handler covers both
                // selecting and deselecting.
                m_connectedSelectable.OnDeselected -= OnSelected;
            }

            // Removed unconditionally; this has no effect if OnGameObjectAdded already
            // unsubscribed after a match.
            m_projectService.GameObjectLookUp.OnGameObjectAdded -= OnGameObjectAdded;
        }

        private void OnSearchRequested(string query)
        {
            if (m_viewModelParent.childCount == 0) //only set visibility for the bottom level not the parent items
            {
                // Compared in lower case, so the query "pump" keeps a row named "Main Pump"
                // visible.
                gameObject.SetActive(m_viewModel.Name.ToLower().Contains(query.ToLower()));
            }
        }

        protected override void InitializeViewModel(IItemViewModel viewModel)
        {
            base.InitializeViewModel(viewModel);

            var gameObjectCandidate = m_projectService.GameObjectLookUp.GetGameObjectWithViewModel(viewModel);
            if (gameObjectCandidate != null) //If the initialization fails because this item is not initialized we subscribe to the event to get when the gameobject is created.
            {
                OnGameObjectAdded(m_viewModel, gameObjectCandidate);
            }
            else
            {
                // The lookup is checked first, and the event is only used when the GameObject does
                // not yet exist.
                m_projectService.GameObjectLookUp.OnGameObjectAdded += OnGameObjectAdded;
            }
        }

        protected override void OnViewModelRemoved(object sender, ViewModelSynchEventArgs e)
        {
            if (m_viewModel == e.ItemViewModel)
            {
                Destroy(gameObject);
            }
        }

        protected override void OnButtonClicked()
        {
            // For example, a toggle showing on sends ActiveSelf false.
            m_viewModel.SetAndSyncValue(nameof(m_viewModel.ActiveSelf), !m_visibilityToggle.IsToggledOn); //toggled on is the old state we set the new state here
        }

        protected override void OnItemClicked()
        {
            m_explorerService.SelectInInspector(new InspectorSelectable()
            {
                Selectable = m_connectedSelectable
            });
        }

        private void OnSelected()
        {
            // Reads the current state rather than relying on which event fired.
            m_itemToggle.SetToggle(m_connectedSelectable.IsSelected);
        }

        private void OnGameObjectAdded(IItemViewModel itemViewModel, GameObject gameObject)
        {
            if (m_viewModel == itemViewModel)
            {
                //We need to get the ItemSelectable from the gameObject.
                m_connectedSelectable = gameObject.GetComponent<Selectable>();

                m_connectedSelectable.OnSelected += OnSelected;
                m_connectedSelectable.OnDeselected += OnSelected;

                // Unsubscribes after the first match, so later GameObject additions are ignored.
                m_projectService.GameObjectLookUp.OnGameObjectAdded -= OnGameObjectAdded;
            }
        }
    }
}
