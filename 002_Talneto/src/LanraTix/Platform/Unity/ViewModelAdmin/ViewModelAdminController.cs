/*
 * Keeps registered admin view models and moves item GameObjects under the GameObject of their
 * admin. The registration service is a plain list searched by name or by Check, and it supplies
 * the admins that AdminViewModelContainer adopts on demand. ViewModelAdminController follows the
 * project service: when the project view model changes, it moves its ViewModelChanged subscription
 * to the new one and refreshes the GameObject lookup. Each item change is handled on the Unity
 * main thread by Synch, which reparents the item's GameObject if its admin differs from its
 * current parent and destroys the old parent once it is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Core.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.GameObjectComponents;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.ViewModelAdmin
{
    public interface IAdminViewModelRegistrationService : IService, IDefaultable
    {
        void ClearAdminViewModels();
        void Add(IAdminViewModel adminViewModel);
        IAdminViewModel Get(string adminName);
        IAdminViewModel Get(IItemViewModel itemViewModel);
    }

    internal class AdminViewModelRegistrationService : IAdminViewModelRegistrationService
    {
        private readonly List<IAdminViewModel> m_adminViewModels = new();

        public void ClearAdminViewModels()
        {
            m_adminViewModels.Clear();
        }

        public void Add(IAdminViewModel adminViewModel)
        {
            m_adminViewModels.Add(adminViewModel);
        }

        /// <summary>
        /// Both reset paths reset each registered admin's values; the registered list itself stays
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            ResetToDefaults();
        }

        public void ResetToDefaults()
        {
            foreach (var adminViewModel in m_adminViewModels)
            {
                adminViewModel.ResetToDefaults();
            }
        }

        public IAdminViewModel Get(string adminName)
        {
            // First throws when no admin has the name, whereas the overload below returns null
            // when nothing matches.
            return m_adminViewModels.First(x => x.Name == adminName);
        }

        public IAdminViewModel Get(IItemViewModel itemViewModel)
        {
            return m_adminViewModels.FirstOrDefault(x => x.Check(itemViewModel));
        }
    }

    internal class ViewModelAdminController : IDisposable
    {
        private readonly IProjectService m_projectService;
        private IProjectViewModel m_projectViewModel;
        private GameObjectLookUp m_gameObjectLookUp;

        /// <summary>
        /// The controller stays idle until the service raises its first ProjectViewModelChanged,
        /// since ProjectViewModel and the lookup start null.
        /// </summary>
        public ViewModelAdminController(IProjectService projectService)
        {
            m_projectService = projectService;
            m_projectService.ProjectViewModelChanged += ProjectServiceOnProjectViewModelChanged;
        }

        public IProjectViewModel ProjectViewModel
        {
            get => m_projectViewModel;
            // Setting the same instance again does nothing, so a handler is never attached twice.
            // Otherwise the handler moves from the old project view model to the new one, and
            // either side may be null.
            set
            {
                if (ReferenceEquals(value, m_projectViewModel))
                {
                    return;
                }

                if (m_projectViewModel != null)
                {
                    m_projectViewModel.ViewModelChanged -= ProjectViewModelOnViewModelChanged;
                }

                m_projectViewModel = value;

                if (m_projectViewModel != null)
                {
                    m_projectViewModel.ViewModelChanged += ProjectViewModelOnViewModelChanged;
                }
            }
        }

        /// <summary>
        /// The view model and the lookup are refreshed together, so Synch always works against the
        /// current project's GameObjects.
        /// </summary>
        private void ProjectServiceOnProjectViewModelChanged(object sender, ProjectViewModelChanged e)
        {
            ProjectViewModel = m_projectService.ProjectViewModel;
            m_gameObjectLookUp = m_projectService.GameObjectLookUp;
        }

        /// <summary>
        /// The change may be raised off the main thread, and Synch touches transforms and destroys
        /// objects, which Unity allows only on the main thread.
        /// </summary>
        private void ProjectViewModelOnViewModelChanged(object sender, ViewModelSynchEventArgs e)
        {
            ServiceContainer.Instance.GetService<IUnityThreadHelperService>().EnsureMainThread(() => Synch(e.ItemViewModel));
        }

        /// <summary>
        /// Stops early when the item has no GameObject, when no admin accepts it, or when it
        /// already sits under that admin. For example, an item under admin A's GameObject that now
        /// matches admin B is moved under B's GameObject, found or created on demand. If A's
        /// GameObject is then left with zero children, it is destroyed.
        /// </summary>
        private void Synch(IItemViewModel itemViewModel)
        {
            var itemGameObject = m_gameObjectLookUp.GetGameObjectWithViewModel(itemViewModel);
            if (itemGameObject == null)
            {
                return;
            }

            var adminViewModel = ProjectViewModel.AdminViewModelContainer.ForceGetAdminViewModel(itemViewModel);
            if (adminViewModel == null)
            {
                return;
            }

            var currentParent = itemGameObject.transform.parent.gameObject;
            // The parent is expected to carry an IViewModelConnection whose ViewModel is its
            // admin, which is how the factory-created admin objects are found.
            var currentParentViewModel = currentParent.GetComponent<IViewModelConnection>().ViewModel;
            if (ReferenceEquals(adminViewModel, currentParentViewModel))
            {
                return;
            }

            var adminGameObject = ProjectViewModel.AdminViewModelContainer.ForceFindAdminGameObject(adminViewModel);
            // Assigning transform.parent keeps the item's world position.
            itemGameObject.transform.parent = adminGameObject.transform;

            // Counted after the move, so the moved item is no longer included.
            if (currentParent.transform.childCount == 0)
            {
                UnityEngine.Object.Destroy(currentParent);
            }
        }

        /// <summary>
        /// Detaches from the current project view model; the service's ProjectViewModelChanged
        /// subscription made in the constructor stays in place.
        /// </summary>
        public void Dispose()
        {
            if (ProjectViewModel != null)
            {
                ProjectViewModel.ViewModelChanged -= ProjectViewModelOnViewModelChanged;
                ProjectViewModel = null;
            }

            m_gameObjectLookUp = null;
        }
    }
}
