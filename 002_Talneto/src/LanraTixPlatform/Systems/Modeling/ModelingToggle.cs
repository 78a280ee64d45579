/*
 * Binds a toggle-style modeling button: clicks run the action, switching off cancels the menu's
 * modeling mode, and a toggle action's ActionToggled event drives the visual state.
 */
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixHead.Systems.Modeling;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.Modeling
{
    public class ModelingToggle : ModelingButtonBase
    {
        [SerializeField]
        protected ToggleButtonHelper m_toggleButtonHelper;

        private ModelingAction m_buttonAction;
        private ModelingContextMenu m_modelingMenu;

        /// <summary>
        /// If the toggle is still on when destroyed, modeling mode is cancelled first; the handler
        /// is then detached so the action no longer calls into this destroyed object.
        /// </summary>
        protected void OnDestroy()
        {
            if (m_buttonAction is ModelingToggleAction toggleAction)
            {
                if (m_toggleButtonHelper.IsToggledOn)
                {
                    m_modelingMenu.CancelModelingMode();
                }

                toggleAction.ActionToggled -= OnActionToggled;
            }
        }

        protected override void FinalizeButton(ModelingContextMenu modelingMenu, ModelingInfo modelingInfo, ModelingAction buttonAction)
        {
            m_modelingMenu = modelingMenu;
            m_buttonAction = buttonAction;

            if (m_buttonAction is ModelingToggleAction toggleAction)
            {
                toggleAction.ActionToggled += OnActionToggled;
            }

            m_toggleButtonHelper.SetTooltipText(modelingInfo.Tooltip, modelingInfo.Tooltip);

            m_toggleButtonHelper.OnClick += () =>
            {
                m_buttonAction.OnClick();

                // After OnClick, a toggle left off means the mode ended, so the mode is cancelled
                // and the shared static retention requirement is cleared.
                if (!m_toggleButtonHelper.IsToggledOn)
                {
                    m_modelingMenu.CancelModelingMode();
                    ModelingToggleActionWithRetention.RetentionRequirement = string.Empty;
                }
            };

            if (buttonAction is ModelingToggleActionWithRetention toggleActionWithRetention)
            {
                toggleActionWithRetention.ValidateRetention();
            }
        }

        /// <summary>
        /// Mirrors the action's state on the helper, e.g. ActionToggled(false) sets it off.
        /// </summary>
        private void OnActionToggled(bool doToggle)
        {
            m_toggleButtonHelper.SetToggle(doToggle);
        }
    }
}
