/*
 * Fills two labels with the selected project's name and the name of its CRS each time a project
 * load event arrives. The component registers with the load and close events service in Awake and
 * unregisters in OnDestroy, so only live instances get callbacks.
 */
using Talneto.LanraTix.Platform.Unity.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Systems.ProjectExplorer
{
    public class ProjectName : MonoBehaviour, IProjectLoadHandler
    {
        [SerializeField] private TMP_Text m_projectNameObject;
        [SerializeField] private TMP_Text m_crsNameObject;

        private IProjectService m_projectService;
        private IProjectLoadAndCloseEventsService m_projectLoadAndCloseEventsService;

        /// <summary>
        /// Position of this handler in the project-load callback order.
        /// </summary>
        public int ProjectLoadCallbackIndex => 0;

        [Inject]
        private void Construct(IProjectService projectService, IProjectLoadAndCloseEventsService projectLoadAndCloseEventsService)
        {
            m_projectService = projectService;
            m_projectLoadAndCloseEventsService = projectLoadAndCloseEventsService;
        }

        private void Awake()
        {
            m_projectLoadAndCloseEventsService.Register(this);
        }

        private void OnDestroy()
        {
            m_projectLoadAndCloseEventsService.UnRegister(this);
        }

        public void OnProjectLoad()
        {
            // Requires SelectedProject to be set when the load callback fires.
            m_projectNameObject.text = m_projectService.SelectedProject.Name;
            // When the project or its CRS is missing, the null-conditional chain yields null and
            // the label is given null.
            m_crsNameObject.text = m_projectService.Project?.Crs?.Name;
        }
    }
}
