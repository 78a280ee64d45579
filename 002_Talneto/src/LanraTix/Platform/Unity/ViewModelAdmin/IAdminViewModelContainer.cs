using System;
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Utils;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Unity.ViewModelAdmin
{
    /// <summary>
    /// Maps item view models to their admin view models and GameObjects.
    /// </summary>
    public interface IAdminViewModelContainer
    {
        /// <summary>
        /// A read-only list of the current viewmodels
        /// </summary>
        public IEnumerable<IAdminViewModel> AdminViewModels{get;}
        
        /// <summary>
        /// Unlike GetAdmin, the Force variants are meant to produce a result even when none is
        /// registered yet.
        /// </summary>
        public IAdminViewModel ForceGetAdminViewModel<T>(T viewModel) where T : class, IItemViewModel;

        public GameObject ForceFindAdminGameObject<T>(T adminViewModel) where T : IAdminViewModel;

        /// <summary>
        /// Event notifying when an AdminViewModel was added
        /// </summary>
        public event EventHandler<AdminViewModelSynchEventArgs> ViewModelAdded;
        
        /// <summary>
        /// Event notifying when an AdminViewModel is being removed
        /// </summary>
        public event EventHandler<AdminViewModelSynchEventArgs> ViewModelRemoving;

        /// <summary>
        /// Try to get an AdminViewModel from a ViewModel
        /// </summary>
        /// <param name="viewModel"></param>
        /// <returns></returns>
        public IAdminViewModel GetAdmin<T>(T viewModel) where T : class, IItemViewModel;

        /// <summary>
        /// Looks an admin view model up by its Guid.
        /// </summary>
        public IAdminViewModel GetAdmin(Guid guid);
        
        /// <summary>
        /// When true, id holds the identifier to check.
        /// </summary>
        bool RequiresBWCCheck(IAdminViewModel adminViewModel, out string id);
    }
}
