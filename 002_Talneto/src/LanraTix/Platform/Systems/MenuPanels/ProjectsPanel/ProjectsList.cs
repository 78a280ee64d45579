/*
 * Base class for one list of project thumbnails. A subclass supplies the models through
 * GetProjectsList and may load cloud projects with GetCloudProjects. PopulateProjects clears the
 * grid, fetches the models and starts PopulateThumbnails, which keeps only the models every filter
 * in IProjectListService accepts and generates one scroller cell for each. Adding or removing a
 * filter reruns only the thumbnail pass on the models already fetched. Reading either cancellation
 * property cancels the previous source, so a new fetch or thumbnail pass aborts the earlier one at
 * its next check.
 */
using System.Collections.Generic;
using Talneto.LanraTix.Platform.Core;
using Talneto.LanraTix.Platform.Core.Cloud;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Unity.Services;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;
using NaughtyAttributes;
using UnityEngine;
using UnlimitedScrollUI;
using Zenject;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Unity.Factories;

using BZ = Talneto.LanraTix;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public abstract class ProjectsList : MonoBehaviour
    {
        [SerializeField] private string m_listTitle = "Projects";
        [SerializeField] private int m_initialThumbnailAmount = 12;

        [Space]
        [SerializeField] private ProjectThumbnail m_projectThumbnailPrefab;

        [Space]
        [SerializeField] private GameObject m_loadingProjectsIndicator;
        [SerializeField] private GridUnlimitedScroller m_gridUnlimitedScroller;
        [SerializeField, ReadOnly] private bool m_isLoading;

        /// <summary>
        /// Replaced by each fetch, after ClearProjects has emptied the current list in place.
        /// </summary>
        public List<ProjectModel> ProjectModels { get; private set; } = new();
        public Dictionary<ProjectModel, ProjectThumbnail> ProjectThumbnails = new();

        #region Dependencies
        protected ILanraTixCloudService m_cloudService;
        private IProjectImageLoadingService m_projectImageLoadingService;
        private BZProjectFactory m_factory;
        private ApplicationType m_applicationType;
        private IProjectListService m_projectListService;
        #endregion

        public abstract Task<bool> IsListSuitable();

        [Inject]
        public void Construct(ILanraTixCloudService cloudService, IProjectListService projectListService,
            IProjectImageLoadingService projectImageLoadingService, BZProjectFactory factory,
            ApplicationType applicationType)
        {
            m_cloudService = cloudService;
            m_projectImageLoadingService = projectImageLoadingService;
            m_factory = factory;
            m_applicationType = applicationType;
            m_projectListService = projectListService;
        }

        protected virtual void Awake()
        {
            m_projectListService.FilterAdded += OnFilterChanged;
            m_projectListService.FilterRemoved += OnFilterChanged;
        }

        protected virtual void OnDestroy()
        {
            m_projectListService.FilterAdded -= OnFilterChanged;
            m_projectListService.FilterRemoved -= OnFilterChanged;
            ClearProjects();
            m_gridUnlimitedScroller.Clear();
            m_cancellationTokenSource?.Cancel();
        }

        #region Project Updates
        private CancellationTokenSource? m_cancellationTokenSource;
        /// <summary>
        /// Each read cancels and disposes the previous source and returns a new one. A caller must
        /// keep the token it got, because reading the property again cancels it.
        /// </summary>
        public CancellationTokenSource CancellationTokenSource
        {
            get
            {
                m_cancellationTokenSource?.Cancel();
                m_cancellationTokenSource?.Dispose();
                m_cancellationTokenSource = new CancellationTokenSource();
                return m_cancellationTokenSource;
            }
        }

        private CancellationTokenSource? m_cancellationTokenSourceThumbnails;
        public CancellationTokenSource CancellationTokenSourceThumbnails
        {
            get
            {
                m_cancellationTokenSourceThumbnails?.Cancel();
                m_cancellationTokenSourceThumbnails?.Dispose();
                m_cancellationTokenSourceThumbnails = new CancellationTokenSource();
                return m_cancellationTokenSourceThumbnails;
            }
        }

        public string ListTitle => m_listTitle;

        /// <summary>
        /// True only for the PCVR and PCIGLOO application types.
        /// </summary>
        protected bool m_allowPCVRProjects
            => m_applicationType is ApplicationType.PCVR or ApplicationType.PCIGLOO;

        public int ProjectCloseCallbackIndex => -1_000;

        protected abstract Task<List<ProjectModel>> GetProjectsList(bool doRefresh = true);

        /// <summary>
        /// Returns once the models are fetched, while the async void thumbnail pass may still be
        /// running. True only when at least one model was fetched, even if the filters later remove
        /// them all.
        /// </summary>
        public async Task<bool> TryPopulateProjects()
        {
            await PopulateProjects(CancellationTokenSource.Token);
            return ProjectModels != null && ProjectModels.Count > 0;
        }

        protected async Task<BZ.Platform.Core.Cloud.Projects.ICloudProjects?> GetCloudProjects(bool doRefresh = true)
        {
            try
            {
                // Without a refresh, the current Projects are returned as they are.
                if (doRefresh)
                {
                    var loadTask = m_cloudService.Projects.LoadAsync();

                    // Polls every 75 ms, so the loop ends when the task completes, faults or is
                    // cancelled.
                    while (!loadTask.IsCompleted)
                        await Task.Delay(75);

                    // A fault or a false result yields null. A cancelled task passes this check,
                    // but reading Result then throws into the catch, which also returns null.
                    if (loadTask.IsFaulted || !loadTask.Result)
                        return null;
                }

                return m_cloudService.Projects;
            }
            catch (Exception e)
            {
                // The exception is logged and the method falls through to return null.
                Debug.LogError($"{e}");
            }

            return null;
        }
        #endregion

        #region Populate
        public bool IsLoading
        {
            get => m_isLoading;
            private set
            {
                m_isLoading = value;
                HandleLoadingIndicator();
            }
        }

        private void OnFilterChanged(ProjectFilter filter)
        {
            // Each filter event takes a fresh thumbnail token, which cancels any pass still
            // evaluating filters.
            PopulateThumbnails(CancellationTokenSourceThumbnails.Token);
        }

        protected async Task PopulateProjects(CancellationToken token)
        {
            // Clears before the await, so the old cells disappear while the new list loads.
            ClearProjects();
            IsLoading = true;
            ProjectModels = await GetProjectsList();
            
            // After cancellation, for example by a newer fetch or by OnDestroy, the result is
            // still stored but no thumbnails are built from it.
            if (token.IsCancellationRequested)
                return;

            // Takes a fresh thumbnail token, which cancels any earlier thumbnail pass still
            // running.
            PopulateThumbnails(CancellationTokenSourceThumbnails.Token);
        }

        private async void PopulateThumbnails(CancellationToken token = default)
        {
            IsLoading = true;
            m_gridUnlimitedScroller.Clear();

            // Covers both a null list from the subclass and an empty one.
            if (ProjectModels == null || ProjectModels?.Count == 0)
            {
                IsLoading = false;
                return;
            }

            var suitableProjectModels = new List<ProjectModel>();
            // Iterates a copy, because another fetch can clear ProjectModels in place while
            // filters are being awaited.
            foreach (var model in new List<ProjectModel>(ProjectModels!))
            {
                var isSuitable = true;
                // A project must pass every filter, and the remaining filters are still awaited
                // after one fails. With no filters, every project is kept.
                foreach (var filter in m_projectListService.Filters)
                {
                    if (!await filter.IsProjectValid(model))
                        isSuitable = false;

                    // A cancelled pass returns without resetting IsLoading, which is left to the
                    // newer run.
                    if (token.IsCancellationRequested)
                        return;
                }

                if (token.IsCancellationRequested)
                    return;

                if (isSuitable)
                    suitableProjectModels.Add(model);
            }

            if (token.IsCancellationRequested)
                return;

            // The scroller calls back with a cell index. The closure captures this pass's list, so
            // the indexes match the count passed here.
            m_gridUnlimitedScroller.Generate(m_projectThumbnailPrefab.gameObject, suitableProjectModels.Count,
                (x, y) => InitializeThumbnail(suitableProjectModels, x, y));

            IsLoading = false;
        }

        private void InitializeThumbnail(List<ProjectModel> suitableModels, int index, ICell cell)
        {
            if (cell is ProjectThumbnail projectThumbnail)
            {
                // Injects the cell through the factory before SetThumbnail uses the services set
                // in its Construct.
                m_factory.Inject(projectThumbnail.gameObject);
                projectThumbnail.SetThumbnail(suitableModels[index]);
            }
        }

        private void ClearProjects()
        {
            ProjectModels?.Clear();
            m_gridUnlimitedScroller.Clear();
        }

        private void HandleLoadingIndicator()
            => m_loadingProjectsIndicator.SetActive(IsLoading && ProjectThumbnails.Count == 0);
        #endregion

        public Task Refresh()
        {
            // Clears the image loading service's cached project information first, so the fetch
            // that follows is not served from the cache.
            m_projectImageLoadingService.ResetProjectInformationCache();
            return PopulateProjects(CancellationTokenSource.Token);
        }
    }
}
