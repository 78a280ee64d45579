/*
 * Selects this object's Selectable when a log view model on the same well bore is clicked a second
 * time. The handler is subscribed in Awake and removed in OnDestroy. m_selectable is fetched only
 * in Start, so a repeat click before Start is ignored by the null check.
 */
using Talneto.LanraTix.Platform.Unity.Selection;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixPlatform.Platform.Unity.Selection
{
    public class WellSelectableHelper : MonoBehaviour
    {
        private ISelectHoverService m_selectHoverService;
        private Talneto.LanraTix.Platform.Unity.Selection.Selectable m_selectable;

        [Inject]
        private void Construct(ISelectHoverService selectHoverService)
        {
            m_selectHoverService = selectHoverService;
        }

        void Awake()
        {
            m_selectHoverService.SelectableClickedAgain += OnSelectableClickedAgain;
        }
        
        void Start()
        {
            m_selectable = GetComponent<Talneto.LanraTix.Platform.Unity.Selection.Selectable>();
        }

        private void OnDestroy()
        {
            m_selectHoverService.SelectableClickedAgain -= OnSelectableClickedAgain;
        }

        private void OnSelectableClickedAgain(HitEventData data)
        {
            // The clicked target must refer back to a selectable that is backed by a view model.
            // Otherwise the event is ignored.
            if (data.TargetSelectable != null && data.TargetSelectable.SelectableReferredFrom != null && data.TargetSelectable.SelectableReferredFrom.IsViewModel)
            {
                if (data.TargetSelectable.SelectableReferredFrom.ConnectedViewModel is Talneto.LanraTix.Geology.Unity.Viewer.ViewModels.LogViewModel logViewModel)
                {
                    if (this.m_selectable != null)
                    {
                        // This applies only when this object's own selectable is connected to a
                        // well bore view model.
                        if (m_selectable.ConnectedViewModel is Talneto.LanraTix.Geology.Unity.Viewer.ViewModels.WellBoreViewModel wellBoreViewModel)
                        {
                            // The selection moves here only when the clicked log and this well
                            // bore view model share the same WellBore.
                            if (logViewModel.WellBore == wellBoreViewModel.WellBore)
                            {
                                m_selectHoverService.SetSelection(m_selectable);
                            }
                        }
                    }
                }
            }
        }
    }
}
