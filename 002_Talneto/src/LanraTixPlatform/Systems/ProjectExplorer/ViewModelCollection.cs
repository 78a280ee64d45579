/*
 * Shows, in a virtualised grid, the project's item view models that belong to one admin view model
 * and match the explorer search text. An instance comes from Factory and is bound with
 * SetViewModel, which makes all of its subscriptions; OnDestroy removes them again. The list is
 * rebuilt on searches and when an added or removed view model passes the admin's Check. Visibility
 * follows the explorer selection, ActiveChanged reports whether any rows exist, and the panel
 * destroys itself when its admin view model is removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using UnityEngine;
using UnityEngine.UI;
using UnlimitedScrollUI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class ViewModelCollection : MonoBehaviour
    {
        [SerializeField] private GridUnlimitedScroller m_gridUnlimitedScroller;
        [SerializeField] private GameObject m_cellPrefab;
        [SerializeField] private Button m_showAllButton;
        [SerializeField] private Button m_hideAllButton;
        
        private BZProjectFactory m_bzProjectFactory;
        private IExplorerService m_explorerService;
        private IAdminViewModelContainer m_adminViewModelContainer;
        private IProjectService m_projectService;
        
        private IAdminViewModel m_adminViewModel;
        /// <summary>
        /// Filtered list from the last UpdateList; grid cell indices and ShowAll/HideAll both use
        /// it.
        /// </summary>
        List<IItemViewModel> m_currentItemViewModels = new List<IItemViewModel>();

        public event Action<bool> ActiveChanged;

        [Inject]
        private void Construct(BZProjectFactory bzProjectFactory, IExplorerService explorerService, IAdminViewModelContainer adminViewModelContainer, IProjectService projectService)
        {
            m_bzProjectFactory = bzProjectFactory;
            m_explorerService = explorerService;
            m_adminViewModelContainer = adminViewModelContainer;
            m_projectService = projectService;
        }

        private void Awake()
        {
            // Starts inactive; it shows only once a selection applies and the list is non-empty.
            gameObject.SetActive(false);
        }

        private void Start()
        {
            // Start runs the first time the object becomes active, which needs SetViewModel to
            // have set m_adminViewModel already.
            UpdateList();
        }

        private void OnDestroy()
        {
            m_showAllButton.onClick.RemoveListener(ShowAll);
            m_hideAllButton.onClick.RemoveListener(HideAll);
            m_adminViewModelContainer.ViewModelRemoving -= OnAdminRemoved;
            // ProjectViewModel may already be gone at teardown, so its handlers are removed only
            // when it still exists.
            if (m_projectService.ProjectViewModel != null)
            {
                m_projectService.ProjectViewModel.ViewModelAdded -= OnViewModelsChanged;
                m_projectService.ProjectViewModel.ViewModelRemoved -= OnViewModelsChanged;
            }

            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;
            m_explorerService.SearchRequested -= OnSearchRequested;
        }

        /// <summary>
        /// All subscriptions are made here rather than in Awake, so this must be called once before
        /// the panel reacts to anything.
        /// </summary>
        public void SetViewModel(IAdminViewModel adminViewModel)
        {
            m_adminViewModel = adminViewModel;
            m_adminViewModelContainer.ViewModelRemoving += OnAdminRemoved;
            m_projectService.ProjectViewModel.ViewModelAdded += OnViewModelsChanged;
            m_projectService.ProjectViewModel.ViewModelRemoved += OnViewModelsChanged;
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            m_explorerService.SearchRequested += OnSearchRequested;
            // Sets the initial active state from the current selection.
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
            m_showAllButton.onClick.AddListener(ShowAll);
            m_hideAllButton.onClick.AddListener(HideAll);
            // An inactive panel skips the rebuild here; Start builds the list once the panel is
            // first activated.
            if (gameObject.activeInHierarchy)
            {
                UpdateList();
            }
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            gameObject.SetActive(IsExplorerSelectionApplicable());
        }

        private void OnViewModelsChanged(object sender, ViewModelSynchEventArgs e)
        {
            // Ignores view models outside this admin group, so unrelated changes do not rebuild
            // the grid.
            if (m_adminViewModel.Check(e.ItemViewModel))
            {
                UpdateList();
            }
        }

        private void OnAdminRemoved(object sender, AdminViewModelSynchEventArgs e)
        {
            if (e.AdminViewModel == m_adminViewModel)
            {
                // Clears the grid's cells before the panel itself is destroyed.
                m_gridUnlimitedScroller.Clear();
                Destroy(gameObject);
            }
        }

        private void OnSearchRequested(string searchTerm)
        {
            UpdateList();
        }

        private void UpdateList()
        {
            // The list is always rebuilt from scratch: clear, filter, then generate.
            m_gridUnlimitedScroller.Clear();

            // Case-insensitive substring match: the query "lamp" keeps "Desk Lamp". An empty query
            // keeps every item that passes Check.
            m_currentItemViewModels = m_projectService.ProjectViewModel.ItemViewModels
                .Where(x => m_adminViewModel.Check(x) && x.Name.ToLower().Contains(m_explorerService.CurrentSearchQuery.ToLower())).ToList();

            if (m_currentItemViewModels.Count > 0)
            {
                // Even with rows, the panel stays hidden unless the selection applies, but
                // ActiveChanged still reports true.
                gameObject.SetActive(IsExplorerSelectionApplicable());
                ActiveChanged?.Invoke(true);
                // The scroller creates one cell per filtered model and calls InitializeItem with
                // that cell's index.
                m_gridUnlimitedScroller.Generate(m_cellPrefab, m_currentItemViewModels.Count, InitializeItem);
            }
            else
            {
                gameObject.SetActive(false);
                ActiveChanged?.Invoke(false);
            }
        }

        private bool IsExplorerSelectionApplicable()
        {
            // Applies when this admin's group itself is selected.
            bool isViewModelGroup = (m_explorerService.SelectedInspectorItem is InspectorAdminViewModelGroup adminGroup) &&
                                    (adminGroup.AdminViewModel == m_adminViewModel);

            // Also applies when a selected scene object is a view model that belongs to this admin
            // group.
            bool isChildOfSelectedViewModel = (m_explorerService.SelectedInspectorItem is InspectorSelectable selectable) &&
                                     (selectable.Selectable != null) &&
                                     (selectable.Selectable.IsViewModel) &&
                                     (m_adminViewModel.Check(selectable.Selectable.ConnectedViewModel));

            return (isViewModelGroup || isChildOfSelectedViewModel);
        }

        private void InitializeItem(int cellIndex, ICell cell)
        {
            if (cell is ViewModelExplorerItem viewModelItem)
            {
                // Cells come from a prefab, so they must be injected before SetViewModel, which
                // relies on the injected services.
                m_bzProjectFactory.Inject(viewModelItem.gameObject);
                viewModelItem.SetViewModel(m_currentItemViewModels[cellIndex]);
            }
        }
        
        private void ShowAll()
        {
            foreach (var viewModel in m_currentItemViewModels)
            {
                // Affects only the rows currently listed, so the search filter limits which items
                // are shown or hidden.
                viewModel.SetAndSyncValue("ActiveSelf", true);
            }
        }

        private void HideAll()
        {
            foreach (var viewModel in m_currentItemViewModels)
            {
                viewModel.SetAndSyncValue("ActiveSelf", false);
            }
        }

        /// <summary>
        /// Zenject placeholder factory used to create the panel with its dependencies injected.
        /// </summary>
        public class Factory : PlaceholderFactory<ViewModelCollection>
        {
        }
    }
}
