/*
 * Shows and hides the project-loading panels (tips panel, loading bar and progress text) in
 * response to the loading service and the progress monitor. Construct registers a preload task
 * that waits and then shows the bar on the main thread; Start subscribes to loading, progress-type
 * and progress events and registers a before-end task that hides the bar; OnDestroy unregisters
 * all of them. m_loadingBarOpen guards show and hide so repeated calls do not restart fades, and a
 * single tween handle means each new fade kills the previous one.
 */
using System;
using System.Threading.Tasks;
using Talneto.LanraTixPlatform.Systems.ProjectLoading;
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UI.Generic;
using UnityEngine;
using Zenject;
using Talneto.LanraTix.Platform.Unity.Utils;
using DG.Tweening;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTix.Platform.Core.Services;

namespace Talneto.LanraTix.Platform.MRTK.UIControls
{
    public class ProjectLoadingController : MonoBehaviour
    {
        [SerializeField]
        private ProjectLoadTipsPanel TipsPanel;

        [SerializeField]
        private UILoadingBar LoadingBar;

        [SerializeField]
        private UIProgressText ProgressText;

        [SerializeField]
        private GameObject PanelsParent;

        [SerializeField]
        private int m_projectNameCharLimit = 75;

        private IProgressMonitorService m_progressMonitor;
        private IDisplayStringSettings m_displayStringSettings;
        private IProjectLoadingService m_loadingService;
        private IUnityThreadHelperService m_threadHelper;
        private IProjectService m_projectService;

        /// <summary>
        /// Starts true so the HideLoadingBar call in Awake passes its guard and actually hides the
        /// panels.
        /// </summary>
        private bool m_loadingBarOpen = true;
        /// <summary>
        /// Used twice: PrepareForLoad waits this long, then ShowLoadingBar delays its fade by it
        /// again, so a preload shows the panel about four seconds after it starts.
        /// </summary>
        private float m_openDelay = 2f;
        private float m_closeDelay = 0.6f;
        private float m_openTime = 0.2f;
        private Tween m_tweenAnim;

        [Inject]
        public void Construct(IProgressMonitorService progress, IDisplayStringSettings displayStrings, IProjectLoadingService loadingService, IUnityThreadHelperService threadHelper, IProjectService projectService)
        {
            m_progressMonitor = progress;
            m_displayStringSettings = displayStrings;
            m_loadingService = loadingService;
            m_threadHelper = threadHelper;
            m_projectService = projectService;

            m_loadingService.AddPreloadTask(PrepareForLoad);
        }

        private async Task PrepareForLoad()
        {
            await TaskUtils.WaitTime(m_openDelay);

            // Unity objects must be touched on the main thread and the await may resume elsewhere,
            // so the show goes through the thread helper.
            m_threadHelper.EnsureMainThread(ShowLoadingBar);
        }

        private void Awake()
        {
            HideLoadingBar();
        }

        private void Start()
        {
            m_progressMonitor.ProgressTypeUpdated += OnProgressTypeUpdate;
            m_progressMonitor.ProgressUpdated += OnProgressUpdated;

            m_loadingService.LoadingChanged += OnLoadingChanged;
            m_loadingService.AddOnBeforeEndLoadTask(OnBeforeEndLoading);

            // Applies the current loading state and progress type once, so a load already under
            // way when this starts is shown.
            OnLoadingChanged(m_loadingService.IsProjectLoading);

            OnProgressTypeUpdate(m_progressMonitor.ProgressType);
        }

        private void OnDestroy()
        {
            m_progressMonitor.ProgressTypeUpdated -= OnProgressTypeUpdate;
            m_progressMonitor.ProgressUpdated -= OnProgressUpdated;

            m_loadingService.LoadingChanged -= OnLoadingChanged;
            m_loadingService.RemoveOnBeforeEndLoadTask(OnBeforeEndLoading);
            m_loadingService.RemovePreloadTask(PrepareForLoad);
        }

        private async Task OnBeforeEndLoading()
        {
            HideLoadingBar();
        }

        private void OnLoadingChanged(bool isLoading)
        {
            // Reads the service's flag rather than the event argument.
            if (m_loadingService.IsProjectLoading)
            {
                ShowLoadingBar();

            }
            else
            {
                HideLoadingBar();
            }
        }

        private void OnProgressTypeUpdate(ProgressType progressType)
        {
            if (progressType == ProgressType.SETUPPHOTONROOM)
            {
                ShowProgressText(m_displayStringSettings.DisplayNames.ConnectToPhoton);
            }

            else if (progressType == ProgressType.LOADING)
            {
                string projectName = m_projectService.SelectedProject?.Name ?? string.Empty;
                // Names longer than the limit are cut and get "...": with the default 75, an
                // 80-character name shows its first 75 characters. A missing project gives an
                // empty name.
                projectName = projectName.Length > m_projectNameCharLimit ? projectName.Substring(0, m_projectNameCharLimit) + "..." : projectName;
                ShowProgressText(m_displayStringSettings.DisplayNames.LoadingProjectFiles + " `" + projectName + "`");
            }

            else if (progressType == ProgressType.SETTINGUP_PRESENTATION)
            {
                ShowProgressText(m_displayStringSettings.DisplayNames.SettingUpStory);
            }

            else if (progressType == ProgressType.SETTINGUP)
            {
                ShowProgressText(m_displayStringSettings.DisplayNames.SettingUpRoom);
            }
            else
            {
                // Any other progress type hides the text.
                HideProgressText();
            }
        }

        private void ShowProgressText(string text)
        {
            if (ProgressText == null)
            {
                return;
            }

            if (!ProgressText.gameObject.activeSelf)
            {
                ProgressText.Show();
            }

            ProgressText.SetText(text);
        }

        private void HideProgressText()
        {
            if (ProgressText == null)
            {
                return;
            }

            ProgressText.Hide();
        }

        private void ShowLoadingBar()
        {
            if (m_loadingBarOpen)
            {
                return;
            }

            m_loadingBarOpen = true;

            PanelsParent.SetActive(true);
            TipsPanel.gameObject.SetActive(true);

            AnimateTipsPanelCanvasGroup(1, m_openTime).SetDelay(m_openDelay);
        }

        private void HideLoadingBar()
        {
            if (!m_loadingBarOpen)
            {
                return;
            }

            m_loadingBarOpen = false;

            // Panels are deactivated and the bar reset only in OnComplete; if a later fade kills
            // this tween first, that callback never runs and the panels stay active.
            AnimateTipsPanelCanvasGroup(0, 0.3f).SetDelay(m_closeDelay).OnComplete(() =>
            {
                LoadingBar.SetProgress(0);

                TipsPanel.gameObject.SetActive(false);
                PanelsParent.SetActive(false);
            });

        }

        private void OnProgressUpdated(float progress)
        {
            LoadingBar.SetProgress(progress);
        }

        private Tween AnimateTipsPanelCanvasGroup(float endValue, float time = 0.3f)
        {
            // Killing the previous fade keeps one tween on the canvas group; callers chain delay
            // and completion on the returned tween.
            m_tweenAnim?.Kill();
            m_tweenAnim = TipsPanel.GetComponent<CanvasGroup>().DOFade(endValue, time).SetEase(Ease.InOutQuad);
            return m_tweenAnim;
        }
    }
}
