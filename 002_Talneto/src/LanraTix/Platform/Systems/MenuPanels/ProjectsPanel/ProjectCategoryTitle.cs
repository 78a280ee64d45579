/*
 * Shows the title of the current project category list and updates it whenever the project list
 * service switches lists.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTix.Platform.Systems.MenuPanels.ProjectsPanel
{
    public class ProjectCategoryTitle : MonoBehaviour
    {
        [SerializeField] private TMPro.TMP_Text m_titleText;
        private IProjectListService m_categoryService;

        [Inject]
        public void Construct(IProjectListService categoryService)
        {
            m_categoryService = categoryService;
        }
        
        private void OnEnable()
        {
            m_categoryService.ProjectListChanged += OnListChanged;
            // Applies the current list at once, because a switch made while this was disabled sent
            // no event here; a null list leaves the text unchanged.
            if(m_categoryService.CurrentList != null)
            {
                OnListChanged(m_categoryService.CurrentList);
            }
        }

        private void OnDisable()
        {
            m_categoryService.ProjectListChanged -= OnListChanged;
        }

        private void OnListChanged(ProjectsList list)
        {
            m_titleText.text = list.ListTitle;
        }
    }
}
