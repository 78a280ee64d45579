/*
 * Static helpers that query the open project through the IProjectService taken from
 * ServiceContainer, fetched anew on every call. The Find methods scan every item of one type and
 * return the first whose name and depth bounds match, or null when none does. The view-model
 * helpers filter or look up the project view model's item view models.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talneto.LanraTix.Data;
using Talneto.LanraTix.Geology.Core.Objects;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Core.Objects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;

namespace Talneto.LanraTix.Geology.Core
{
    public static class Utils
    {
        /// <summary>
        /// Runs the action on each element in enumeration order; an exception from the action ends
        /// the loop and propagates to the caller.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> enumeration, Action<T> action)
        {
            foreach (T item in enumeration)
                action(item);
        }
    
        public static Log FindLog(string name, float startMd)
        {
            IEnumerable<Log> logs = ServiceContainer.Instance.GetService<IProjectService>().Project.FindItems<Log>();

            // A difference below float.Epsilon, the smallest positive float, in practice demands
            // equal start depths: 1200.5 matches 1200.5 but not 1200.51.
            return logs.FirstOrDefault(x => x.Name == name && Math.Abs(x.Start - startMd) < float.Epsilon);
        }

        public static Log FindLog(string name, float startMd, float endMd)
        {
            IEnumerable<Log> logs = ServiceContainer.Instance.GetService<IProjectService>().Project.FindItems<Log>();

            return logs.FirstOrDefault(x => x.Name == name && Math.Abs(x.Start - startMd) < float.Epsilon && Math.Abs(x.End - endMd) < float.Epsilon);
        }

        public static Objects.Core FindCore(string name, float startMd)
        {
            IEnumerable<Objects.Core> cores = ServiceContainer.Instance.GetService<IProjectService>().Project.FindItems<Objects.Core>();

            // Cores are matched on Md as their start depth.
            return cores.FirstOrDefault(x => x.Name == name && Math.Abs(x.Md - startMd) < float.Epsilon);
        }

        public static Objects.Core FindCore(string name, float startMd, float endMd)
        {
            IEnumerable<Objects.Core> cores = ServiceContainer.Instance.GetService<IProjectService>().Project.FindItems<Objects.Core>();

            // The end depth is derived as Md plus Length, so a core at Md 1000 with Length 9
            // matches only an endMd of 1009, and only if the float sum lands exactly on it.
            return cores.FirstOrDefault(x => x.Name == name && Math.Abs(x.Md - startMd) < float.Epsilon && Math.Abs(x.Md + x.Length - endMd) < float.Epsilon);
        }
        
        public static IEnumerable<LogSetViewModel> GetLogSetViewModels()
        {
            // OfType is lazy, so the filter runs when the caller enumerates and sees the
            // collection as it is at that moment.
            return ServiceContainer.Instance.GetService<IProjectService>().ProjectViewModel.ItemViewModels.OfType<LogSetViewModel>();
        } 
        
        public static bool TryGetViewModel<TViewModel>(out TViewModel viewModel, IItem item) where TViewModel : class, IItemViewModel
        {
            IProjectService projectService = ServiceContainer.Instance.GetService<IProjectService>();
            // The as cast makes this return false both when no view model is found and when the
            // one found is not a TViewModel.
            viewModel = projectService.ProjectViewModel.FindItemViewModel(new ItemDescriptor(item)) as TViewModel;
            return viewModel != null;
        }

        public static LogSetViewModel GetLogSetViewModel(LogViewModel logViewModel)
        {
            IProjectService projectService = ServiceContainer.Instance.GetService<IProjectService>();
            // A direct cast: a found view model of another type throws InvalidCastException, while
            // a null lookup result comes back as null.
            return (LogSetViewModel) projectService.ProjectViewModel.FindItemViewModel(new ItemDescriptor(logViewModel.Item.LogSet));
        }

        public static IEnumerable<CoreSetViewModel> GetCoreSetViewModels()
        {
            return ServiceContainer.Instance.GetService<IProjectService>().ProjectViewModel.ItemViewModels.OfType<CoreSetViewModel>();
        }
        
        public static IEnumerable<WellBoreViewModel> GetWellBoreViewModels()
        {
            return ServiceContainer.Instance.GetService<IProjectService>().ProjectViewModel.ItemViewModels.OfType<WellBoreViewModel>();
        }
    }
}
