/*
 * Decides when a project counts as loaded by combining signals from the progress, room-state,
 * presentation, import and permission services. Each signal sets a flag and calls
 * UpdateLoadingProgress. The project counts as loaded once it is imported, the presentation is
 * ready and this client is master or the master has finished. UpdateLoadingProgress then awaits
 * the registered before-end tasks and clears IsProjectLoading, which raises LoadingChanged.
 * PrepareForLoading runs the preload tasks and then marks loading as started; OnProjectClose
 * resets the flags for the next project.
 */
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts;
using Talneto.LanraTix.Platform.Unity.Presentation.Scripts.Service;
using Talneto.LanraTix.Platform.Unity.RoomStates.Service;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Talneto.LanraTixPlatform.Systems.ProjectLoading
{
    public class ProjectLoadingService : IProjectLoadHandler, IProjectCloseHandler, IProjectLoadingService
    {
        /// <summary>
        /// Callbacks run concurrently, the preload ones in PrepareForLoading and the before-end
        /// ones in OnBeforeEndLoading; each run works on a copy, so adding or removing during a run
        /// affects only the next run.
        /// </summary>
        private List<Func<Task>> OnPreloadTasks = new List<Func<Task>>();
        private List<Func<Task>> OnBeforeEndLoadTasks = new List<Func<Task>>();


        public event Action<bool> LoadingChanged; 

        public void AddPreloadTask(Func<Task> beforeLoadTask)
        {
            OnPreloadTasks.Add(beforeLoadTask);
        }

        public void RemovePreloadTask(Func<Task> beforeLoadTask)
        {
            OnPreloadTasks.Remove(beforeLoadTask);
        }

        public void AddOnBeforeEndLoadTask(Func<Task> beforeEndLoadTask)
        {
            OnBeforeEndLoadTasks.Add(beforeEndLoadTask);
        }

        public void RemoveOnBeforeEndLoadTask(Func<Task> beforeEndLoadTask)
        {
            OnBeforeEndLoadTasks.Remove(beforeEndLoadTask);
        }

        public bool IsProjectLoading
        { 
            get
            {
                return m_isProjectLoading;
            }
            private set
            {
                // Only a real change raises LoadingChanged; setting the same value twice raises
                // nothing.
                if (value == m_isProjectLoading) return;
                m_isProjectLoading = value;
                OnLoadingChanged(value);
            }
        }


        public int ProjectLoadCallbackIndex => 10000;

        public int ProjectCloseCallbackIndex => 10000;

        public ProjectLoadingService(IProgressMonitorService progressMonitor, IProjectLoadAndCloseEventsService projectLoadAndClose, IPresentationSetupService presentationSetupService, IRoomStateService roomStateService, ILoadingPermissionService loadingPermissionService)
        {
            m_progressMonitor = progressMonitor;
            m_projectLoadAndClose = projectLoadAndClose;
            m_presentationSetupService = presentationSetupService;
            m_roomStateService = roomStateService;
            m_loadingPermissionService = loadingPermissionService;

            // Every one of these events ends in UpdateLoadingProgress, which checks all conditions
            // again each time.
            m_roomStateService.RoomStateServiceLoaded += OnRoomStateLoaded;
            m_progressMonitor.ProgressTypeUpdated += OnProgressTypeUpdate;
            m_presentationSetupService.RoomStatesInitialized += OnPresentationInitialized;
            m_presentationSetupService.OnAfterReadStep += OnPresentationStepRead;
            m_loadingPermissionService.OnPhotonRoomPropertiesForOtherUsersReady += UpdateLoadingProgress;
            m_loadingPermissionService.OnPhotonRoomLoadingTakeOver += UpdateLoadingProgress;
            m_projectLoadAndClose.Register(this);
        }

        private void OnRoomStateLoaded()
        {
            // Reacts only to the first room-state load per project; OnProjectClose clears the
            // flag.
            if (m_roomStatesRead) return;
            m_roomStatesRead = true;
            UpdateLoadingProgress();
            m_progressMonitor.OnRoomStatesRead();

        }

        private void OnPresentationStepRead(PresentationRoomState state)
        {
            // Only the first step read after a LOADING or PRELOAD update, or after a close,
            // counts.
            if (m_presentationStepRead) return;
            m_presentationStepRead = true;
            UpdateLoadingProgress();
        }

        private void OnProgressTypeUpdate(ProgressType obj)
        {
            // Starting a preload or a load forgets the previous import and step read; only LOADING
            // marks the project as loading, while NONE and other types only trigger a re-check.
            if (obj == ProgressType.LOADING || obj == ProgressType.PRELOAD)
            {
                m_projectImported = false;
                m_presentationStepRead = false;
            }

            if (obj == ProgressType.LOADING) IsProjectLoading = true;
            UpdateLoadingProgress();
        }

        public void OnProjectClose()
        {
            // Closing stops loading without running the before-end tasks; m_projectImported is
            // left as it is and is cleared on the next LOADING or PRELOAD.
            IsProjectLoading = false;
            m_presentationInitialized = false;
            m_presentationStepRead = false;
            m_roomStatesRead = false;
        }

        private void OnPresentationInitialized()
        {
            m_presentationInitialized = true;
            UpdateLoadingProgress();
        }

        public void OnProjectLoad()
        {
            m_projectImported = true;
            UpdateLoadingProgress();
        }

        private bool PresentationReady()
        {
            // In a published presentation room, the master client also needs its first step read
            // before it can finish; other clients wait only for initialization.
            if (!m_presentationInitialized) return false;

            if (m_presentationSetupService.IsPresentationRoom && m_presentationSetupService.IsPresentationPublished)
            {
                if (!m_presentationStepRead && m_loadingPermissionService.IsMasterClient()) return false;
            }
            return true;
        }

        private async void UpdateLoadingProgress()
        {
            // Example: the project is imported and the presentation is ready, but this client is
            // not master and the master is not done, so nothing changes until a later event runs
            // this check again.
            if (PresentationReady() && m_projectImported)
            {
                if (m_loadingPermissionService.IsMasterClient() || m_loadingPermissionService.IsMasterClientDoneLoading())
                {
                    if (IsProjectLoading)
                    {
                        // If an end sequence is already running, this call leaves it to that
                        // sequence to clear the flag when it finishes.
                        if (m_projectLoadEnding) return;
                        await OnBeforeEndLoading();
                    }

                    // When the project is not loading, this assignment changes nothing because the
                    // setter ignores unchanged values.
                    IsProjectLoading = false;
                }
            }
        }

        /// <summary>
        /// local changed event
        /// </summary>
        private void OnLoadingChanged(bool isLoading)
        {
            LoadingChanged?.Invoke(isLoading);

        }

        public async Task PrepareForLoading()
        {
            m_progressMonitor.StartPreload();
            try
            {
                // A failing task is logged, and loading still goes on to the LOADING update.
                await Task.WhenAll(OnPreloadTasks.ToArray().Select(x => x?.Invoke()));
            }
            catch (Exception e)
            {
                DebugTools.LogError(e);
            }
            OnProgressTypeUpdate(ProgressType.LOADING);
        }

        public async Task OnBeforeEndLoading()
        {
            // Guards against overlapping runs; the flag is cleared only after the progress type
            // has been set to NONE.
            if (m_projectLoadEnding) return;
            m_projectLoadEnding = true;
            try
            {
                await Task.WhenAll(OnBeforeEndLoadTasks.ToArray().Select(x => x?.Invoke()));
            }
            catch (Exception e)
            {
                DebugTools.LogError(e);
            }

            m_progressMonitor.ProgressType = ProgressType.NONE;
            m_projectLoadEnding = false;
        }

        public void OnLoadFailed()
        {
            DebugTools.LogError($" project load failed. ");
            // A failed load reports NONE, which keeps the import flags and re-checks progress
            // instead of setting IsProjectLoading directly.
            OnProgressTypeUpdate(ProgressType.NONE);
        }

        private IProgressMonitorService m_progressMonitor;
        private IProjectLoadAndCloseEventsService m_projectLoadAndClose;
        private IPresentationSetupService m_presentationSetupService;
        private IRoomStateService m_roomStateService;
        private ILoadingPermissionService m_loadingPermissionService;
        private bool m_isProjectLoading;
        private bool m_projectImported;
        private bool m_presentationInitialized;
        private bool m_presentationStepRead;
        private bool m_projectLoadEnding;
        private bool m_roomStatesRead;
    }
}
