/*
 * Log toggle for a selected log set, which finds the well bore whose logs it lists by walking up
 * from the last clicked object to a WellBoreViewModelConnection. The base OnTargetSet calls
 * SetViewModel and then reads WellBoreViewModel, hiding this object when it is null.
 */
using Talneto.LanraTix.Geology.Unity.Viewer.Connections;
using Talneto.LanraTix.Geology.Unity.Viewer.ViewModels;
using Talneto.LanraTix.Platform.Unity.Selection;
using Zenject;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class GeoModelLogLogToggle : GeoModelLogToggle<LogSetViewModel>
    {
        private WellBoreViewModel m_wellBoreViewModel;
        private ISelectHoverService m_selectHoverService;
        
        public override WellBoreViewModel WellBoreViewModel => m_wellBoreViewModel;

        [Inject]
        private void Construct(ISelectHoverService selectHoverService)
        {
            m_selectHoverService = selectHoverService;
        }

        protected override void SetViewModel(Selectable selectable)
        {
            base.SetViewModel(selectable);
            
            // Without a clicked object, m_wellBoreViewModel keeps whatever value it already had.
            if (m_selectHoverService.LastObjectClick.TargetObject == null)
            {
                return;
            }
            
            // Passing true also searches inactive parents.
            var wellBoreVisualObject = m_selectHoverService.LastObjectClick.TargetObject.GetComponentInParent<WellBoreViewModelConnection>(true);

            if (wellBoreVisualObject == null)
            {
                gameObject.SetActive(false);
                return;
            }

            m_wellBoreViewModel = wellBoreVisualObject.ViewModel;
        }
    }
}
