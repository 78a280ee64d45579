/*
 * A text-search project filter whose term is shared by every instance through a static field and a
 * static event. Typing in one bar stores the term and pushes it into every other bar's field. Each
 * bar adds itself to the list service's filters while the term is non-empty and removes itself
 * when it is empty. IsProjectValid accepts a project whose name contains the field text, ignoring
 * case, or any project when the field is empty.
 */
using System;
using System.Threading.Tasks;
using Talneto.LanraTix.Platform.Core.Cloud.Api.Models;
using Talneto.LanraTixPlatform.Systems.MenuPanels.ProjectsPanel.Scripts.Filters;
using TMPro;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectsSearchBar : ProjectFilter
    {
        private static event Action<ProjectsSearchBar, string> s_onSharedSearchTermChanged;
        private static string s_sharedSearchTerm = string.Empty;
        
        
        [SerializeField] private TMP_InputField m_inputField;

        private IProjectListService m_projectListCategoryService;

        [Inject]
        public void Construct(IProjectListService projectListCategoryService)
        {
            m_projectListCategoryService = projectListCategoryService;
        }

        private void Awake()
        {
            // Subscribed in Awake and removed in OnDestroy, so a disabled bar still follows the
            // shared term.
            s_onSharedSearchTermChanged += OnSharedSearchTermChanged;
        }

        private void OnEnable()
        {
            m_inputField.onValueChanged.AddListener(OnSearchValueChanged);
            // A bar enabled later picks up the term typed in another bar, without firing its own
            // handler.
            m_inputField.SetTextWithoutNotify(s_sharedSearchTerm);

            if(!string.IsNullOrEmpty(s_sharedSearchTerm))
                m_projectListCategoryService.AddFilter(this);
        }

        private void OnDisable()
        {
            m_inputField.onValueChanged.RemoveListener(OnSearchValueChanged);
        }

        private void OnDestroy()
        {
            // Removal is requested with sendEvent set to false.
            m_projectListCategoryService.RemoveFilter(this, sendEvent:false);
            s_onSharedSearchTermChanged -= OnSharedSearchTermChanged;
        }

        private void OnSearchValueChanged(string value)
        {
            s_sharedSearchTerm = value ?? string.Empty;
            // The origin is passed so that this bar skips its own broadcast.
            s_onSharedSearchTermChanged?.Invoke(this, s_sharedSearchTerm);

            // Empty text goes through ClearSearch, which stores and broadcasts the empty term
            // again before removing the filter.
            if (!string.IsNullOrEmpty(value))
            {
                m_projectListCategoryService.AddFilter(this);
                return;
            }
            
            ClearSearch();
        }

        private void OnSharedSearchTermChanged(ProjectsSearchBar origin, string term)
        {
            if (origin == this)
                return;

            m_inputField.SetTextWithoutNotify(term);

            if (!string.IsNullOrEmpty(term))
            {
                m_projectListCategoryService.AddFilter(this);
                return;
            }

            m_projectListCategoryService.RemoveFilter(this);
        }

        public void ClearSearch()
        {
            m_inputField.SetTextWithoutNotify(string.Empty);
            s_sharedSearchTerm = string.Empty;
            s_onSharedSearchTermChanged?.Invoke(this, s_sharedSearchTerm);

            m_projectListCategoryService.RemoveFilter(this);
        }

        public override async Task<bool> IsProjectValid(ProjectModel projectModel)
            => string.IsNullOrEmpty(m_inputField.text) || projectModel.Name.ToLower().Contains(m_inputField.text.ToLower());
    }
}
