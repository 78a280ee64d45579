using Talneto.LanraTix.Apps.GeologyApp.AR.Scripts;
using Zenject;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    /// <summary>
    /// The details of the project chosen in the list (navigation's selected project): open views it in the project
    /// viewer, back returns to the list.
    /// </summary>
    public class UIProjectDetails : MultilayoutController
    {
        public MultilayoutButton btnOpenProject;
        public MultilayoutButton btnBack;

        private IGeologyMenuNavigation m_navigation;

        [Inject]
        private void Construct(IGeologyMenuNavigation navigation)
        {
            m_navigation = navigation;
        }

        protected override void Awake()
        {
            base.Awake();
            btnOpenProject.AddListenerToClick(OnOpenClicked);
            btnBack.AddListenerToClick(OnBackClicked);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            btnOpenProject.RemoveFromClick(OnOpenClicked);
            btnBack.RemoveFromClick(OnBackClicked);
        }

        private async void OnOpenClicked()
        {
            await m_navigation.SetNavigationState(MenuNavigationStateEnum.ProjectView);
        }

        private async void OnBackClicked()
        {
            await m_navigation.SetNavigationState(MenuNavigationStateEnum.ProjectList);
        }
    }
}
