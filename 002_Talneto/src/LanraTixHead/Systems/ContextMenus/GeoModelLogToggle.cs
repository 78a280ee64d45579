/*
 * Lists a well bore's log sets in a multi-select panel and drives their visibility and that of an
 * admin view model. On each target set it resolves every log's log set through the project view
 * model, subscribes to each set and to the admin view model taken from the first one, and fills
 * the panel from their names and ActiveSelf flags. Panel clicks flip one set's ActiveSelf, while
 * the toggle dispatches an AdminVisibleCommandDto. Button state and panel selection change only
 * through the subscribed change events.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Inspector;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public abstract class GeoModelLogToggle<T> : GeoModelItemToggle<T> where T : IGameObjectViewModel
    {
        [SerializeField]
        private ItemSelectionPanel m_propertySelectionPanel;
        [SerializeField]
        private ExpandPanelButton m_expandPanelButton;
        
        private IProjectService m_projectService;
        private IProjectViewModel m_projectViewModel;
        private ICommandBusWithSync m_commandBusWithSync;
        private List<LogSetViewModel> m_availableLogSets = new List<LogSetViewModel>();
        private IAdminViewModel m_logAdminViewModel;

        /// <summary>
        /// Supplied by derived classes; OnTargetSet reads it after SetViewModel has run.
        /// </summary>
        public abstract WellBoreViewModel WellBoreViewModel { get; }

        private bool IsLogSetActive => m_availableLogSets.Any(logSet => logSet.ActiveSelf);

        private IEnumerable<IItemViewModel> m_activeLogSets => m_availableLogSets.Where(logSet => logSet.ActiveSelf);
        
        [Inject]
        private void Construct(IProjectService projectService, ICommandBusWithSync commandBusWithSync)
        {
            m_projectService = projectService;
            m_commandBusWithSync = commandBusWithSync;
        }

        protected override void Awake()
        {
            base.Awake();
            
            m_projectViewModel = m_projectService.ProjectViewModel;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            if (ViewModel != null)
            {
                m_propertySelectionPanel.OnItemClicked -= LogClicked;
            }

            if (m_logAdminViewModel != null)
            {
                m_logAdminViewModel.PropertyChanged -= OnLogAdminPropertyChanged;
            }

            foreach (var logSet in m_availableLogSets)
            {
                logSet.PropertyChanged -= OnLogPropertyChanged;
            }
        }

        protected override void OnTargetSet(Selectable selectable)
        {
            base.OnTargetSet(selectable);

            // SetViewModel runs after the base class has set ViewModel and isButtonSuitable, so
            // overrides can use both.
            SetViewModel(selectable);

            // Hides this object when the target is unsuitable or the well bore has no logs; the
            // rebuild below is skipped, so the previous subscriptions stay in place.
            if (!isButtonSuitable || 
                 WellBoreViewModel == null || 
                 WellBoreViewModel.Logs == null || 
                 WellBoreViewModel.Logs.Count < 1)
            {
                gameObject.SetActive(false);
                return;
            }

            // Every target set rebuilds m_availableLogSets and its subscriptions from scratch.
            foreach (var logSet in m_availableLogSets)
            {
                logSet.PropertyChanged -= OnLogPropertyChanged;
            }
            m_availableLogSets.Clear();

            if (m_logAdminViewModel != null)
            {
                m_logAdminViewModel.PropertyChanged -= OnLogAdminPropertyChanged;
                m_logAdminViewModel = null;
            }

            foreach (var log in WellBoreViewModel.Logs)
            {
                // The cast throws InvalidCastException if the project returns another view model
                // type for the log set.
                var logSet = (LogSetViewModel) m_projectViewModel.GetViewModel(log.Item.LogSet);
                m_availableLogSets.Add(logSet);
                logSet.PropertyChanged += OnLogPropertyChanged;

                if (m_logAdminViewModel == null)
                {
                    m_logAdminViewModel = logSet.GetAdminViewModel();
                }
            }

            // Subscribed once per target set; any previous subscription was removed above.
            m_logAdminViewModel.PropertyChanged += OnLogAdminPropertyChanged;
            
            m_propertySelectionPanel.SetItems(m_availableLogSets.Select(logSet => logSet.Name).ToList());
            m_propertySelectionPanel.MultiSelectedItems = m_activeLogSets.Select(logSet => logSet.Name).ToList();
            // Removing before adding keeps exactly one LogClicked handler across repeated target
            // sets.
            m_propertySelectionPanel.OnItemClicked -= LogClicked;
            m_propertySelectionPanel.OnItemClicked += LogClicked;

            SetToggle(m_logAdminViewModel.ActiveSelf);
        }

        protected virtual void SetViewModel(Selectable selectable)
        {

        }
        
        protected void LogClicked(string logSetName)
        {
            // Matches by name and takes the first hit; the name comes from the panel items set in
            // OnTargetSet.
            var logSet = m_availableLogSets.FirstOrDefault(logSet => logSet.Name == logSetName);
            var logActive = !logSet.ActiveSelf;
            ViewModelPropertyController.SetValue(logSet, nameof(logSet.ActiveSelf), logActive);

            // Turning a log on while the admin is hidden also shows the admin, e.g. admin hidden
            // and a hidden set clicked gives ActiveSelf true, then OnClicked dispatches Visible
            // true.
            if (!m_logAdminViewModel.ActiveSelf && logActive)
            {
                OnClicked();
            }
        }
        
        protected override void OnClicked()
        {
            // Only when about to show the admin with the panel collapsed: the panel opens if any
            // well bore log is inactive, so the user can pick logs.
            if (!m_expandPanelButton.IsExpanded && !m_logAdminViewModel.ActiveSelf)
            {
                if (WellBoreViewModel.Logs.Any(log => log.ActiveSelf == false))
                {
                    m_expandPanelButton.ToggleExpand();
                }
            }

            // Visible is the inverse of the current state; the toggle is not set here but follows
            // OnLogAdminPropertyChanged once the admin's ActiveSelf changes.
            var command = new AdminVisibleCommandDto()
            {
                Guid = m_logAdminViewModel.Guid,
                Visible = !m_logAdminViewModel.ActiveSelf,
            };
            
            m_commandBusWithSync.DispatchAsync(command);
        }

        protected void OnLogPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var logSet = (IItemViewModel) sender;
            
            if (e.PropertyName == nameof(IItemViewModel.ActiveSelf))
            {
                // Rebuilds the whole multi-selection from every active set, not just the sender.
                m_propertySelectionPanel.MultiSelectedItems = m_activeLogSets.Select(logSet => logSet.Name).ToList();
            }
        }
        
        private void OnLogAdminPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IItemViewModel.ActiveSelf))
            {
                SetToggle(m_logAdminViewModel.ActiveSelf);
            }
        }

        /// <summary>
        /// Changes on the target view model itself are ignored; state comes from the log set and
        /// admin subscriptions.
        /// </summary>
        protected override void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
