/*
 * Holds the admin view models for the open project, one per kind of item. ForceGetAdminViewModel
 * returns the one that accepts an item view model; if none is held yet, it takes one from the
 * registration service, makes sure a GameObject for it exists under the project collection, stores
 * it and raises ViewModelAdded. OnProjectClose raises ViewModelRemoving for each held admin and
 * then empties the list. Lookups go by the admin's Check method or by its Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Factories;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ViewModelAdmin
{
    /// <summary>
    /// Carries the admin view model being added or removed to the container's event handlers.
    /// </summary>
    public class AdminViewModelSynchEventArgs : EventArgs
    {
        public AdminViewModelSynchEventArgs(IAdminViewModel adminViewModel)
        {
            AdminViewModel = adminViewModel;
        }

        public IAdminViewModel AdminViewModel { get; }
    }

    internal class AdminViewModelContainer : IAdminViewModelContainer, IProjectCloseHandler
    {
        private readonly List<IAdminViewModel> m_adminViewModels = new();
        private readonly IAdminViewModelRegistrationService m_adminViewModelRegistrationService;
        private readonly IProjectService m_projectService;
        private readonly AdminGameObjectFactory m_factory;

        public event EventHandler<AdminViewModelSynchEventArgs> ViewModelAdded;
        public event EventHandler<AdminViewModelSynchEventArgs> ViewModelRemoving;

        public IEnumerable<IAdminViewModel> AdminViewModels => m_adminViewModels;

        public AdminViewModelContainer(IAdminViewModelRegistrationService adminViewModelRegistrationService,
                                       IProjectService projectService, AdminGameObjectFactory factory)
        {
            m_adminViewModelRegistrationService = adminViewModelRegistrationService;
            this.m_projectService = projectService;
            this.m_factory = factory;
        }

        /// <summary>
        /// Has no setter or initializer, so it always reads 0.
        /// </summary>
        public int ProjectCloseCallbackIndex { get; }

        /// <summary>
        /// Events are raised before Clear, so handlers can still read AdminViewModels. A handler
        /// that adds to the container during this loop would change the list while it is being
        /// enumerated, and the enumerator would throw.
        /// </summary>
        public void OnProjectClose()
        {
            foreach (var adminViewModel in AdminViewModels)
            {
                ViewModelRemoving?.Invoke(this, new AdminViewModelSynchEventArgs(adminViewModel));
            }

            m_adminViewModels.Clear();
        }

        public void Add(IAdminViewModel adminViewModel)
        {
            m_adminViewModels.Add(adminViewModel);
            ViewModelAdded?.Invoke(this, new AdminViewModelSynchEventArgs(adminViewModel));
        }

        /// <summary>
        /// The GameObject is found or created before Add, so ViewModelAdded handlers can already
        /// look it up. The returned GameObject is not kept here. Returns null, with a warning, when
        /// no registration accepts the item.
        /// </summary>
        public IAdminViewModel ForceGetAdminViewModel<T>(T viewModel) where T : class, IItemViewModel
        {
            var adminViewModel = this.GetAdmin(viewModel);
            if (adminViewModel == null)
            {
                var newAdminViewModel = m_adminViewModelRegistrationService.Get(viewModel);
                if (newAdminViewModel == null)
                {
                    Debug.LogWarning($"admin registration missing for: {viewModel.GetType()}");
                    return null;
                }

                ForceFindAdminGameObject(newAdminViewModel);
                Add(newAdminViewModel);
                adminViewModel = newAdminViewModel;
            }

            return adminViewModel;
        }

        /// <summary>
        /// Searches only the direct children of ProjectCollection, comparing by reference against
        /// each child's IViewModelConnection.ViewModel. With no match, the factory creates a new
        /// GameObject parented to ProjectCollection, so a second call for the same admin finds that
        /// one. The cast assumes the connection component is a MonoBehaviour.
        /// </summary>
        public GameObject ForceFindAdminGameObject<T>(T adminViewModel) where T : IAdminViewModel
        {
            foreach (Transform child in m_projectService.ProjectCollection.transform)
            {
                if (child == null)
                {
                    continue;
                }

                if (child.gameObject == null)
                {
                    continue;
                }

                var viewModelAccessorComponent = child.gameObject.GetComponent<IViewModelConnection>();
                if (viewModelAccessorComponent != null)
                {
                    if (ReferenceEquals(viewModelAccessorComponent.ViewModel, adminViewModel))
                    {
                        return ((MonoBehaviour)viewModelAccessorComponent).gameObject;
                    }
                }
            }

            return m_factory.Create(adminViewModel, m_projectService.ProjectCollection.gameObject);
        }

        /// <summary>
        /// Returns the first admin whose Check accepts the item, or null when none does.
        /// </summary>
        public IAdminViewModel GetAdmin<T>(T viewModel) where T : class, IItemViewModel
        {
            return AdminViewModels.FirstOrDefault(adminViewModel => adminViewModel.Check(viewModel));
        }

        /// <summary>
        /// Unlike the overload above, First throws InvalidOperationException when no admin has this
        /// Guid.
        /// </summary>
        public IAdminViewModel GetAdmin(Guid guid)
        {
            return AdminViewModels.First(adminViewModel => adminViewModel.Guid == guid);
        }

        /// <summary>
        /// True only for the MicroSeismic, Boundary and CrossSection admin types, which all get the
        /// same fixed identifier in lower case. Every other admin gets an empty string and false.
        /// </summary>
        public bool RequiresBWCCheck(IAdminViewModel adminViewModel, out string bwcId)
        {
            if (adminViewModel is AdminViewModel<MicroSeismicViewModel> or AdminViewModel<BoundaryViewModel> or AdminViewModel<CrossSectionViewModel>)
            {
                bwcId = "724D1702-872D-43D5-A57F-453A3A080F8E".ToLower();

                return true;
            }

            bwcId = string.Empty;
            return false;
        }
    }
}
