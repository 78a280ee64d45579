/*
 * Pairs a category toggle with one project list. A caller asks GetToggleValidity, which shows the
 * toggle only if its list is suitable, selects it if it is the first valid one, and starts loading
 * the list's projects. Selecting a toggle shows its list, makes that list the current category
 * list in the project list service, and raises ListEnabled.
 */
using System;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTix.Platform.Core.Cloud.Projects;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectCategoryToggle : MonoBehaviour
    {
        [SerializeField] private ToggleButtonHelper m_toggle;
        [SerializeField] private ProjectsList m_connectedList;
        private IProjectListService m_projectListService;
        
        public event Action<ProjectCategoryToggle> ListEnabled;

        public ToggleButtonHelper Toggle => m_toggle;

        [Inject]
        private void Construct(IProjectListService projectListService)
        {
            m_projectListService = projectListService;
        }

        private void Awake()
        {
            // Both the toggle and its list stay hidden until GetToggleValidity decides.
            gameObject.SetActive(false);
            m_connectedList.gameObject.SetActive(false);
        }

        private void OnEnable()
        {
            m_toggle.OnClick += OnClick;
        }

        private void OnDisable()
        {
            m_toggle.OnClick -= OnClick;
        }

        public async Task<bool> GetToggleValidity(bool isFirstValidToggle)
        {
            bool validity = await m_connectedList.IsListSuitable();
            gameObject.SetActive(validity);

            // Only the first valid toggle starts selected; an invalid one is deselected and its
            // list hidden.
            ToggleList(isFirstValidToggle && validity);

            if (validity)
            {
                // Not awaited, so the validity result returns while the projects are still
                // loading.
                LoadList();
            }

            return validity;
        }

        public void ToggleList(bool isEnabled)
        {
            m_toggle.SetToggle(isEnabled);
            m_connectedList.gameObject.SetActive(isEnabled);
            
            if (isEnabled)
            {
                m_projectListService.SetCategoryList(m_connectedList);
                ListEnabled?.Invoke(this);
            }
        }

        private async void LoadList()
        {
            await m_connectedList.TryPopulateProjects();
        }
        
        private void OnClick()
        {
            // Clicking the selected toggle does nothing, so a category cannot be deselected this
            // way; otherwise the toggle is switched on.
            if (m_toggle.IsToggledOn) return;
                
            ToggleList(!m_toggle.IsToggledOn);
        }
    }
}
