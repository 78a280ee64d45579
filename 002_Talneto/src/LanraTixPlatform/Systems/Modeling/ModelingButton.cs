/*
 * Binds a plain modeling button: the base class sets its icon, then this subclass copies the
 * tooltip text and forwards clicks to the given action.
 */
using Talneto.LanraTix.Systems.Tooltip;
using Talneto.LanraTixHead.Systems.Modeling;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTixPlatform.Systems.Modeling
{
    public class ModelingButton : ModelingButtonBase
    {
        [SerializeField]
        protected Button m_button;
        [SerializeField]
        protected Tooltip m_tooltip;

        /// <summary>
        /// Removes every click listener that FinalizeButton added, when the object is destroyed.
        /// </summary>
        private void OnDestroy()
        {
            m_button.onClick.RemoveAllListeners();
        }

        protected override void FinalizeButton(ModelingContextMenu modelingMenu, ModelingInfo modelingInfo, ModelingAction buttonAction)
        {
            m_tooltip.Text = modelingInfo.Tooltip;
            m_button.onClick.AddListener(() => buttonAction.OnClick());
        }
    }
}
