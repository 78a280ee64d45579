/*
 * Base row for the project explorer, bound to one game-object view model: it shows the name, keeps
 * a visibility toggle in line with ActiveSelf, and offers an item toggle whose clicks subclasses
 * handle. Binding is deferred: SetViewModel binds at once only while the row is active in the
 * hierarchy; otherwise Awake or OnEnable does it, and m_isInitialized stops the handlers being
 * attached twice. Awake also subscribes to the project's view model added and removing events for
 * the subclass hooks, and OnDestroy undoes every subscription.
 */
using System.ComponentModel;
using Talneto.LanraTix.Platform.Core.CommandSystem;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public abstract class ViewModelExplorerBase<T> : MonoBehaviour where T : IGameObjectViewModel
    {
        [SerializeField] private TMP_Text m_adminName;

        [SerializeField] protected ToggleButtonHelper m_visibilityToggle;
        [SerializeField] protected ToggleButtonHelper m_itemToggle;

        protected ICommandBusWithSync m_commandBusWithSync;
        protected IProjectService m_projectService;
        protected IExplorerService m_explorerService;
        protected CollapsableViewModel.Factory m_collapsableViewModelFactory;

        protected T m_viewModel;
        /// <summary>
        /// Guards InitializeViewModel so toggle and property handlers are attached only once.
        /// </summary>
        private bool m_isInitialized;

        public T ViewModel => m_viewModel;

        [Inject]
        private void Construct(ICommandBusWithSync commandBusWithSync, IProjectService projectService,
            IExplorerService explorerService, CollapsableViewModel.Factory collapsableViewModelFactory)
        {
            m_commandBusWithSync = commandBusWithSync;
            m_projectService = projectService;
            m_explorerService = explorerService;
            m_collapsableViewModelFactory = collapsableViewModelFactory;
        }

        protected virtual void Awake()
        {
            // Requires ProjectViewModel to exist when the row wakes.
            m_projectService.ProjectViewModel.ViewModelAdded += OnViewModelAdded;
            m_projectService.ProjectViewModel.ViewModelRemoving += OnViewModelRemoved;
            // Covers a view model that was set while the object was still inactive.
            if (!m_isInitialized && m_viewModel != null)
            {
                InitializeViewModel(m_viewModel);
            }
        }

        protected virtual void OnEnable()
        {
            // Binds a row that got its view model while inactive and is now being enabled.
            if (!m_isInitialized && m_viewModel != null)
            {
                InitializeViewModel(m_viewModel);
            }
        }

        protected virtual void OnDestroy()
        {
            // Removing handlers that were never added is harmless, so this also holds for rows
            // that were never bound.
            m_visibilityToggle.OnClick -= OnButtonClicked;
            m_itemToggle.OnClick -= OnItemClicked;
            if (m_projectService.ProjectViewModel != null)
            {
                m_projectService.ProjectViewModel.ViewModelAdded -= OnViewModelAdded;
                m_projectService.ProjectViewModel.ViewModelRemoving -= OnViewModelRemoved;
            }
            
            if (m_viewModel != null)
            {
                m_viewModel.PropertyChanged -= OnPropertyChanged;
            }
        }

        public void SetViewModel(T viewModel)
        {
            m_viewModel = viewModel;
            if (gameObject.activeInHierarchy)
            {
                // An inactive row keeps the model and binds later in Awake or OnEnable.
                InitializeViewModel(viewModel);
            }
        }

        protected virtual void InitializeViewModel(T viewModel)
        {
            // Reads the field, which SetViewModel has already set to the same model as the
            // parameter.
            m_adminName.text = m_viewModel.Name;
            m_visibilityToggle.SetToggle(m_viewModel.ActiveSelf);
            m_visibilityToggle.OnClick += OnButtonClicked;
            m_itemToggle.OnClick += OnItemClicked;
            m_viewModel.PropertyChanged += OnPropertyChanged;

            m_isInitialized = true;
        }

        protected virtual void OnViewModelAdded(object sender, ViewModelSynchEventArgs e)
        {
        }

        protected virtual void OnViewModelRemoved(object sender, ViewModelSynchEventArgs e)
        {
        }

        protected abstract void OnButtonClicked();
        
        protected abstract void OnItemClicked();

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Keeps the visibility toggle in line with ActiveSelf, whatever changed it.
            if (e.PropertyName == "ActiveSelf")
            {
                m_visibilityToggle.SetToggle(m_viewModel.ActiveSelf);
            }
        }

        private void OnListDisabled()
        {
            gameObject.SetActive(false);
        }

        private void OnListEnabled()
        {
            gameObject.SetActive(true);
        }
    }
}
