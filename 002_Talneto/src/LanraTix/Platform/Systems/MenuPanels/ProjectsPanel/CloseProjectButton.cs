/*
 * Shows or hides the close-project button from project lifecycle events and the active thumbnail,
 * and starts a project close when the button is clicked. Its visibility starts from whether a
 * project is selected. It hides as soon as closing begins and returns once a project has opened.
 * On a thumbnail change, it shows only when that thumbnail belongs to the selected project.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTixPlatform.Platform.Unity.Services.Interfaces;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class CloseProjectButton : MonoBehaviour
    {
        [SerializeField] private Button m_closeProjectButton;
        private IMenuPanelsService m_menuPanelsService;
        private IProjectService m_projectService;
        private IProjectOpenAndCloseService m_projectOpenAndCloseService;

        [Inject]
        public void Construct(IMenuPanelsService menuPanelsService, IProjectService projectService, IProjectOpenAndCloseService projectOpenAndCloseService)
        {
            m_menuPanelsService = menuPanelsService;
            m_projectService = projectService;
            m_projectOpenAndCloseService = projectOpenAndCloseService;
        }

        private void Awake()
        {
            m_projectOpenAndCloseService.OnStartProjectClosing += OnStartProjectClosing;
            m_projectOpenAndCloseService.OnProjectOpened += OnProjectOpened;
            m_menuPanelsService.ActiveProjectThumbnailChanged += OnThumbnailChanged;
            m_closeProjectButton.onClick.AddListener(CloseProjectClicked);

            // Initial visibility, before any event arrives.
            m_closeProjectButton.gameObject.SetActive(m_projectService.SelectedProject != null);
        }

        private void OnDestroy()
        {
            // Each subscription made in Awake is removed here, so the services no longer call into
            // this component after it is destroyed.
            m_projectOpenAndCloseService.OnStartProjectClosing -= OnStartProjectClosing;
            m_projectOpenAndCloseService.OnProjectOpened -= OnProjectOpened;
            m_menuPanelsService.ActiveProjectThumbnailChanged -= OnThumbnailChanged;
            m_closeProjectButton.onClick.RemoveListener(CloseProjectClicked);
        }

        private void OnStartProjectClosing()
        {
            m_closeProjectButton.gameObject.SetActive(false);
        }

        private void OnProjectOpened()
        {
            m_closeProjectButton.gameObject.SetActive(true);
        }

        private void CloseProjectClicked()
        {
            m_projectOpenAndCloseService.CloseProject(null, true, true);
        }

        private void OnThumbnailChanged(ProjectThumbnailInfo thumbnail)
        {
            // A null thumbnail, or one for a project other than the selected one, hides the
            // button.
            m_closeProjectButton.gameObject.SetActive(thumbnail != null && thumbnail.Project == m_projectService.SelectedProject);
        }
    }
}
