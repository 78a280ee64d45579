using System;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    //Responsible for communication within the Scene and Project Explorers
    public class ExplorerService : IExplorerService, IProjectCloseHandler
    {
        private ISelectHoverService m_selectHoverService;
        public event Action<string> SearchRequested;
        public event Action<InspectorSelection> InspectorItemSelected;
        public int ProjectCloseCallbackIndex => 0;
        
        public string CurrentSearchQuery { get; private set; } = string.Empty;
        public InspectorSelection SelectedInspectorItem { get; private set; }
        /// <summary>
        /// Guards re-entry: SetSelection inside SelectInInspector raises OnSelected again.
        /// </summary>
        private bool m_isBusy;
     
        public ExplorerService(ISelectHoverService selectHoverService)
        {
            m_selectHoverService = selectHoverService;
            m_selectHoverService.OnSelected += OnSelected;
        }
        
        private void OnSelected(Selectable selectable)
        {
            //Make sure we are not calling SelectInInspector from within it's execution
            
            if (m_isBusy)
            {
                return;
            }
            
            // A null selectable becomes a null selection, which clears the inspector.
            var inspectorItem = selectable == null ? null : new InspectorSelectable { Selectable = selectable };
            SelectInInspector(inspectorItem);
        }

        public void UpdateSearch(string searchQuery)
        {
            CurrentSearchQuery = searchQuery;
            SearchRequested?.Invoke(searchQuery);
        }

        public void SelectInInspector(InspectorSelection selection)
        {
            SelectedInspectorItem = selection;
            // Set before SetSelection so the OnSelected callback it triggers is ignored.
            m_isBusy = true;
            if (selection is InspectorSelectable inspectorSelectable)
            {
                m_selectHoverService.SetSelection(inspectorSelectable.Selectable);
            }
            else
            {
                //SetSelection(null) has to be called here to make sure that the selection while being set in the inspector was inspected directly and was not selected via Explorer
                //In that case the selection should be cleared!
                m_selectHoverService.SetSelection(null);
            }

            InspectorItemSelected?.Invoke(selection);
            m_isBusy = false;
        }
        
        /// <summary>
        /// Resets search before selection so listeners see an empty query and then no selection.
        /// </summary>
        public void OnProjectClose()
        {
            UpdateSearch(String.Empty);
            SelectInInspector(null);
        }
    }
}
