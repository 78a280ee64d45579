/*
 * Adds on and off visuals to a context-menu button. Subclasses call SetToggle with their current
 * state, which swaps the icons, shows or hides the indicator and chooses the tooltip text.
 */
using Talneto.LanraTix.Platform.Systems.ContextMenus;
using Talneto.LanraTix.Platform.Unity.Selection;
using Talneto.LanraTix.Systems.Tooltip;
using UnityEngine;

namespace Talneto.LanraTixHead.Systems.ContextMenus
{
    public abstract class ContextMenuToggleBase<T> : ContextMenuButtonBase<T> where T : ContextMenuBase
    {
        public Tooltip Tooltip;
        public GameObject ToggledIndicator;
        public GameObject NotToggledIcon;
        public GameObject ToggledIcon;

        [Space]
        public string NotToggledText;
        public string ToggledText;

        protected bool m_isToggled;

        /// <summary>
        /// All four scene references must be assigned, because each one is used without a null
        /// check.
        /// </summary>
        protected virtual void SetToggle(bool value)
        {
            m_isToggled = value;

            NotToggledIcon.SetActive(!value);
            ToggledIcon.SetActive(value);
            ToggledIndicator.SetActive(value);

            Tooltip.Text = value ? ToggledText : NotToggledText;
        }
    }
}
