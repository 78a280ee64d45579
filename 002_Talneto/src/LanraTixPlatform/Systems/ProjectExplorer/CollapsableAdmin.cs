/*
 * An explorer row for one admin view model, built on ViewModelExplorerBase. It destroys itself
 * when the container announces that its admin view model is being removed. It shows or hides with
 * a linked ViewModelCollection's ActiveChanged and toggles visibility by dispatching an
 * AdminVisibleCommandDto. On initialization it replays OnViewModelAdded for each project item view
 * model that the admin model's Check accepts. It then highlights the row when the inspector
 * selection is its own group, or a selectable whose view model passes Check.
 */
using System;
using System.Linq;
using Talneto.LanraTix.Platform.Unity.Commands.CommandDtos;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Extensions;
using Talneto.LanraTix.Platform.Unity.ViewModelAdmin;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class CollapsableAdmin : ViewModelExplorerBase<IAdminViewModel>
    {
        /// <summary>
        /// The new modifier hides the base class Factory, so injecting this factory creates
        /// CollapsableAdmin rows.
        /// </summary>
        public new class Factory : PlaceholderFactory<CollapsableAdmin>
        { }

        [SerializeField] Transform m_viewModelParent;
        [SerializeField] GameObject m_list;

        IAdminViewModelContainer m_adminViewModelContainer;
        /// <summary>
        /// Stays null until SetItemList runs, which is why OnDestroy checks it before
        /// unsubscribing.
        /// </summary>
        ViewModelCollection m_viewModelCollection;

        [Inject]
        private void Construct(IAdminViewModelContainer adminViewModelContainer)
        {
            m_adminViewModelContainer = adminViewModelContainer;
        }

        protected override void Awake()
        {
            base.Awake();
            m_adminViewModelContainer.ViewModelRemoving += OnAdminViewModelRemoved;
            // Clears children left in the prefab before any rows are added under this parent.
            m_viewModelParent.DestroyChildren();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            m_adminViewModelContainer.ViewModelRemoving -= OnAdminViewModelRemoved;
            // Subscribed in InitializeViewModel; removing a handler that was never added has no
            // effect.
            m_explorerService.InspectorItemSelected -= OnInspectorItemSelected;

            if (m_viewModelCollection != null)
            {
                m_viewModelCollection.ActiveChanged -= OnListChanged;
            }
        }

        public void SetItemList(ViewModelCollection viewModelCollection)
        {
            m_viewModelCollection = viewModelCollection;
            m_viewModelCollection.ActiveChanged += OnListChanged;
        }

        private void OnListChanged(bool isActive)
        {
            // The row shows or hides as the linked collection reports it, including hiding when
            // the collection reports false.
            gameObject.SetActive(isActive);
        }

        protected override void InitializeViewModel(IAdminViewModel viewModel)
        {
            base.InitializeViewModel(viewModel);

            //Here we Synch the GameObject creation for any game object that was created AFTER this item is initializzed or not
            var matchingViewModels = m_projectService.ProjectViewModel.ItemViewModels.Where(x => m_viewModel.Check(x)); //Get all the view models that matches any admin view model

            foreach (var matchingVm in matchingViewModels)
            {
                // Passes this as the sender, as if the base had received the event.
                OnViewModelAdded(this, new ViewModelSynchEventArgs(matchingVm)); //Synch the creation of game objects for matching view models
            }

            m_explorerService.InspectorItemSelected += OnInspectorItemSelected;
            // Applies the selection that already exists so the highlight is correct before the
            // next event.
            OnInspectorItemSelected(m_explorerService.SelectedInspectorItem);
        }

        protected override void OnButtonClicked()
        {
            var toggleVisibilityDto = new AdminVisibleCommandDto()
            {
                Guid = m_viewModel.Guid,
                Visible = !m_visibilityToggle.IsToggledOn //toggled on is the old state we set the new state here
            };

            // Not awaited, so the click handler returns before the command completes.
            m_commandBusWithSync.DispatchAsync(toggleVisibilityDto);
        }

        private void OnAdminViewModelRemoved(object sender, AdminViewModelSynchEventArgs e)
        {
            // Compared by reference; only the event for this row's own admin view model destroys
            // it.
            if (m_viewModel == e.AdminViewModel)
            {
                Destroy(gameObject);
            }
        }

        protected override void OnItemClicked()
        {
            m_explorerService.SelectInInspector(new InspectorAdminViewModelGroup()
            {
                AdminViewModel = m_viewModel
            });
        }

        private void OnInspectorItemSelected(InspectorSelection inspectorSelection)
        {
            m_itemToggle.SetToggle(IsExplorerSelectionApplicable(inspectorSelection));
        }

        private bool IsExplorerSelectionApplicable(InspectorSelection inspectorSelection)
        {
            // A group selection matches by reference, while a selectable must be a view model that
            // Check accepts.
            var viewModelGroupCondition = inspectorSelection is InspectorAdminViewModelGroup group && group.AdminViewModel == m_viewModel;
            var selectableCondition = inspectorSelection is InspectorSelectable selectable
                                      && selectable.Selectable != null
                                      && selectable.Selectable.IsViewModel
                                      && m_viewModel.Check(selectable.Selectable.ConnectedViewModel);

            return viewModelGroupCondition || selectableCondition;
        }
    }
}
