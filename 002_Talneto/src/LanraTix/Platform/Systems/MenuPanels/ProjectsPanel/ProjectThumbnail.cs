/*
 * Shows one project as a cell of the scrolling project grid. SetThumbnail sets the title, switches
 * to the loading view, awaits the project overview and sets the icons. SetProjectImage then picks
 * a sprite from local demo data or the image loading service, falling back to the default demo
 * image, and switches back to the project view. Each SetThumbnail call cancels the previous call's
 * token, so results for an earlier project that arrive after the cell is reused are dropped. A
 * click publishes this cell's ProjectThumbnailInfo as the menu's active thumbnail.
 */
#nullable enable
using System;
using System.Threading;
using Talneto.LanraTix.Geology.Demo;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTixPlatform.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Settings;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnlimitedScrollUI;
using Zenject;
using Object = UnityEngine.Object;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectThumbnail : MonoBehaviour, ICell
    {
        [SerializeField] private Button m_button;
        [SerializeField] private TMP_Text m_projectTitle;
        [SerializeField] private Image m_projectImage;
        [SerializeField] private GameObject m_selectionOutline;
        [SerializeField] private ProjectThumbnailIconManager m_iconManager;

        [Header("Loading")]
        [SerializeField] private bool m_isLoading = true;

        [Space]
        [SerializeField] private GameObject m_disableWhenInvisible;
        [SerializeField] private GameObject m_loadingStuff;
        [SerializeField] private GameObject m_projectStuff;

        /// <summary>
        /// Null until the first overview arrives, so a click before then publishes null.
        /// </summary>
        public ProjectThumbnailInfo ProjectThumbnailInfo { get; private set; }

        /// <summary>
        /// Each assignment turns the loading and project object groups to opposite states.
        /// </summary>
        public bool IsLoading
        {
            get => m_isLoading;
            private set
            {
                m_isLoading = value;
                m_loadingStuff.SetActive(m_isLoading);
                m_projectStuff.SetActive(!m_isLoading);
            }
        }

        #region Dependencies
        private CancellationTokenSource? m_cancellationTokenSource;

        private IDemoMetaDataProviderService m_demoService;
        private IMenuPanelsService m_menuPanelsService;
        private IProjectImageLoadingService m_projectImageLoadingService;
        private RuntimeVariableSettings m_runtimeVariables;

        [Inject]
        public void Construct(IDemoMetaDataProviderService demoService, IMenuPanelsService menuPanelsService,
            IProjectImageLoadingService projectImageLoadingService, RuntimeVariableSettings runtimeVariables)
        {
            m_demoService = demoService;
            m_menuPanelsService = menuPanelsService;
            m_projectImageLoadingService = projectImageLoadingService;
            m_runtimeVariables = runtimeVariables;
        }
        #endregion

        private void OnDestroy()
            => m_cancellationTokenSource?.Cancel();

        public async void SetThumbnail(ProjectModel projectModel)
        {
            // Cancels the previous project's loads before this cell is reused for another model.
            m_cancellationTokenSource?.Cancel();
            m_cancellationTokenSource?.Dispose();
            m_cancellationTokenSource = new CancellationTokenSource();
            var token = m_cancellationTokenSource!.Token;

            IsLoading = true;

            m_projectTitle.text = projectModel.Name;

            var overview = await m_projectImageLoadingService.GetProjectOverview(projectModel);
            
            // this == null uses Unity's overloaded equality, which is true once the component has
            // been destroyed.
            if (token.IsCancellationRequested || this == null)
                return;

            ProjectThumbnailInfo = new ProjectThumbnailInfo(projectModel, overview);
            m_iconManager.SetIcons(ProjectThumbnailInfo.Project, ProjectThumbnailInfo.ProjectOverview);
            SetProjectImage(token);
        }

        private void OnProjectClicked() => m_menuPanelsService.ActiveProjectThumbnail = ProjectThumbnailInfo;
        
        private async void SetProjectImage(CancellationToken cancellationToken)
        {
            // Local demo images come synchronously from the demo service, so this branch has no
            // await and no cancellation check.
            if (ProjectThumbnailInfo!.Project.ProjectType is ProjectType.LocalDemo)
            {
                var data = m_demoService.GetProjectData(ProjectThumbnailInfo.Project.Name);
                if (data == null || data.Image == null)
                    m_projectImage.sprite = m_runtimeVariables.DefaultDemoImage;
                else
                    m_projectImage.sprite = data.Image;
            }
            else
            {
                var sprite = await m_projectImageLoadingService.GetProjectImage(ProjectThumbnailInfo.Project);

                // The same cancellation and destroyed check as in SetThumbnail, after the second
                // await.
                if (cancellationToken.IsCancellationRequested || this == null)
                    return;

                if (sprite != null)
                    m_projectImage.sprite = sprite;
                else
                    m_projectImage.sprite = m_runtimeVariables.DefaultDemoImage;
            }

            // Reached only when the load was not cancelled. A cancelled load leaves the loading
            // view on until the next SetThumbnail.
            IsLoading = false;
        }

        public void OnBecomeVisible(ScrollerPanelSide side)
        {
            // Paired with OnBecomeInvisible so that a recycled cell does not build up click
            // listeners.
            m_button.onClick.AddListener(OnProjectClicked);
        }

        public void OnBecomeInvisible(ScrollerPanelSide side)
        {
            m_button.onClick.RemoveListener(OnProjectClicked);
        }

        #region Factory
        /// <summary>
        /// A Zenject factory whose Create takes a ProjectThumbnail and returns one. Its binding
        /// decides how the instance is made.
        /// </summary>
        public class Factory : PlaceholderFactory<ProjectThumbnail, ProjectThumbnail> { }
        #endregion
    }
}
