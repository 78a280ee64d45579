/*
 * A grid section listing the cloud attachments whose FilePath contains a given path fragment and
 * whose FileName contains the current search query. It is shown only while the inspector selection
 * relates to that fragment. Awake hides it, and SetFileGroup sets the fragment, subscribes to
 * search and selection events, and rebuilds the grid if the object is active. Start and every
 * search rebuild the grid, and ActiveChanged reports whether anything matched. Cells are injected
 * and given their model as the scroller creates them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem;
using Talneto.LanraTix.Platform.Unity.Factories;
using UnityEngine;
using UnlimitedScrollUI;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class CloudItemCollection : MonoBehaviour
    {
        /// <summary>
        /// A Zenject placeholder factory for creating collections with their dependencies injected.
        /// </summary>
        public class Factory : PlaceholderFactory<CloudItemCollection>
        { }

        [SerializeField] GridUnlimitedScroller m_gridUnlimitedScroller;
        [SerializeField] GameObject m_cellPrefab;

        BZProjectFactory m_bzProjectFactory;
        IExplorerService m_explorerService;
        IProjectContentService m_projectContentService;

        /// <summary>
        /// Matched with Contains, not equality, except for group selections, so a fragment such as
        /// "Models" matches every path that includes it anywhere.
        /// </summary>
        string m_filePath;
        /// <summary>
        /// Raised by UpdateList with true when at least one item matched and false otherwise, even
        /// while the selection keeps this object hidden.
        /// </summary>
        public event Action<bool> ActiveChanged;

        /// <summary>
        /// InitializeItem indexes into this list by cell index, so it must be the same list whose
        /// Count was given to Generate.
        /// </summary>
        List<AttachmentModel> m_currentCloudItems;

        [Inject]
        private void Construct(BZProjectFactory bzProjectFactory,
                               IExplorerService explorerService,
                               IProjectContentService projectContentService)
        {
            m_bzProjectFactory = bzProjectFactory;
            m_explorerService = explorerService;
            m_projectContentService = projectContentService;
        }

        private void Awake()
        {
            // Starts hidden; a matching selection or UpdateList turns it on.
            gameObject.SetActive(false);
        }

        private void Start()
        {
            // Start only runs when the object first becomes active. Before that, the list is built
            // only by SetFileGroup when the object is active.
            UpdateList();
        }

        private void OnDestroy()
        {
            m_explorerService.SearchRequested -= OnSearchRequested;
            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;
        }

        public void SetFileGroup(string filePath)
        {
            m_filePath = filePath;

            m_explorerService.SearchRequested += OnSearchRequested;
            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);

            if (gameObject.activeInHierarchy)
            {
                UpdateList();
            }
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            gameObject.SetActive(IsExplorerSelectionValid(inspectorSelection));
        }

        private bool IsExplorerSelectionValid(InspectorSelection inspectorSelection)
        {
            // A group selection must equal the fragment exactly, while attachment and window
            // selections only need a path containing it.
            var selectionViewModelGroup = inspectorSelection is InspectorCloudItemGroup group && group.ItemPath == m_filePath;
            var selectionEquivalentAttachment = (inspectorSelection is InspectorAttachmentModel attach) && (attach.AttachmentModel.FilePath.Contains(m_filePath));
            var selectionEquivalentSelectable = (inspectorSelection is InspectorSelectable select)
                                              && (select.Selectable != null)
                                              && (select.Selectable.gameObject.TryGetComponent<HoloWindow>(out var holoWindow)
                                              && m_projectContentService.GetCloudItemList().TryGetValue(holoWindow.Id, out var selectedModel)
                                              && selectedModel.FilePath.Contains(m_filePath));

            return selectionViewModelGroup || selectionEquivalentAttachment || selectionEquivalentSelectable;
        }

        private void OnSearchRequested(string searchTerm)
        {
            UpdateList();
        }

        private void UpdateList()
        {
            m_gridUnlimitedScroller.Clear();
            var candidateList = m_projectContentService.GetCloudItemList();

            // An empty query keeps every name, because Contains with an empty string is true.
            m_currentCloudItems = candidateList.Values.Where(x => x.FilePath.Contains(m_filePath)) //If there is a matching extension or fileGroup
                                                       .Where(x => x.FileName.Contains(m_explorerService.CurrentSearchQuery, StringComparison.OrdinalIgnoreCase)).ToList(); // if query search term matches;

            if (m_currentCloudItems.Count > 0)
            {
                // Even with matches, the object is shown only if the selection fits, yet
                // ActiveChanged still reports true.
                gameObject.SetActive(IsExplorerSelectionValid(m_explorerService.SelectedInspectorItem));
                ActiveChanged?.Invoke(true);
                // The scroller builds cells from m_cellPrefab and calls InitializeItem with each
                // index from 0 to Count - 1.
                m_gridUnlimitedScroller.Generate(m_cellPrefab, m_currentCloudItems.Count, InitializeItem);
            }
            else
            {
                gameObject.SetActive(false);
                ActiveChanged?.Invoke(false);
            }
        }

        private void InitializeItem(int cellIndex, ICell cell)
        {
            if (cell is CloudFileExplorerItem element)
            {
                // Injects the cell's GameObject before SetModel, which uses the services set in
                // the cell's Construct.
                m_bzProjectFactory.Inject(element.gameObject);
                element.SetModel(m_currentCloudItems[cellIndex]);
            }
        }
    }
}
