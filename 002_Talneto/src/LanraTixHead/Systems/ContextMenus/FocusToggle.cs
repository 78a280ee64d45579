/*
 * Context-menu toggle that shows and flips the focus state of the menu's target selectable. A
 * click asks the focus service for the opposite of the last reported state. The visuals change
 * only when the target's OnFocusChanged event reports back.
 */
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Selection;
using NaughtyAttributes;
using UnityEngine;
using Zenject;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public class FocusToggle : ContextMenuToggleBase<ContextMenuHead>
    {
        [Header("Debug Info")]
        [ReadOnly] public bool m_isFocused;

        private IFocusSelectableService m_focusService;
        private Selectable m_subscribedTarget;

        [Inject]
        public void Construct(IFocusSelectableService focusService)
        {
            m_focusService = focusService;
        }

        /// <summary>
        /// Moves the focus subscription from the previous target to the menu's current one, so only
        /// one target drives this toggle. It then syncs with that target's present focus state.
        /// </summary>
        protected override void OnTargetSet(Selectable selectable)
        {
            if (m_subscribedTarget != null)
                m_subscribedTarget.OnFocusChanged -= FocusChanged;
            m_subscribedTarget = m_contextMenu.TargetSelectable;
            m_subscribedTarget.OnFocusChanged += FocusChanged;
            FocusChanged(m_contextMenu.TargetSelectable.IsFocused);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            // Unsubscribes from the target this toggle last subscribed to.
            if (m_subscribedTarget != null)
                m_subscribedTarget.OnFocusChanged -= FocusChanged;
        }

        protected override void OnClicked()
        {
            // Passing !m_isFocused unfocuses a focused target and focuses an unfocused one.
            m_focusService.RequestFocusTarget_Single(m_contextMenu.TargetSelectable, !m_isFocused);
        }

        private void FocusChanged(bool isFocused)
        {
            m_isFocused = isFocused;
            SetToggle(isFocused);
        }
    }
}
