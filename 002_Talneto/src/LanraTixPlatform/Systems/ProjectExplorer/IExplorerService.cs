using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using UnityEngine;
using System;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    /// <summary>
    /// Manages the inspector selection and the search query.
    /// </summary>
    public interface IExplorerService
    {
        /// <summary>
        /// The active selection in the inspector
        /// </summary>
        public InspectorSelection SelectedInspectorItem { get; }
        
        /// <summary>
        /// The last query that was passed to UpdateSearch.
        /// </summary>
        public string CurrentSearchQuery { get; }

        
        /// <summary>
        /// Raised with the query when a search is requested.
        /// </summary>
        public event Action<string> SearchRequested;
        
        /// <summary>
        /// Event notifying that an item on the inspector is selected
        /// </summary>
        public event Action<InspectorSelection> InspectorItemSelected;
        
        /// <summary>
        /// Selecting an item in the inspector
        /// </summary>
        /// <param name="selection"></param>
        public void SelectInInspector(InspectorSelection selection);
        
        /// <summary>
        /// Function that is called when the search is requested
        /// </summary>
        /// <param name="searchQuery"></param>
        public void UpdateSearch(string searchQuery);
    }
}
