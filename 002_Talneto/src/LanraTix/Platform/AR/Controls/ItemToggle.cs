/*
 * Binds one item row to its view model. The toggle shows the item's visibility and sets it, the
 * button shows a shortened name and forwards clicks, and an indicator follows the item's
 * selection. The Do* overrides fill in the steps of ItemVisibilityToggleBase, and SetSelectable
 * hooks the selection events that OnDestroy unhooks.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Controllers;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using ItemVisibilityToggleBase = Assets.Talneto.LanraTix.Platform.Unity.UIControl.ItemVisibilityToggleBase;
using Selectable = Talneto.LanraTix.Platform.Unity.Selection.Selectable;
using ISelectHoverService = Talneto.LanraTix.Platform.Unity.Selection.ISelectHoverService;


namespace Talneto.LanraTix.Platform.AR.Controls
{
    public class ItemToggle : ItemVisibilityToggleBase
    {
        public GameObject TheButton;
        public GameObject SelectionIndicator;

        /// <summary>
        /// A 30-character name is shown as its first 25 characters plus "...", which makes 28
        /// characters.
        /// </summary>
        private int m_maxChars = 25;

        private Selectable m_selectable;
        private ISelectHoverService m_selectHoverService;

        private void Awake()
        {
            m_selectHoverService = ServiceContainer.Instance.GetService<ISelectHoverService>();
        }

        private void OnDestroy()
        {
            // SetSelectable may never have been called, so there can be nothing to unhook.
            if (m_selectable != null)
            {
                m_selectable.OnDeselected -= OnDeselect;
                m_selectable.OnSelected -= OnSelect;
            }
        }

        void Start()
        {
            // Turning the object off and on again runs its disable and enable callbacks once more
            // after start.
            gameObject.SetActive(false);
            gameObject.SetActive(true);
        }

        protected override void DoSetupActiveSelfToggle(IGameObjectViewModel viewModel)
        {
            var toggle = GetComponent<Toggle>();
            // Old listeners are dropped so that rebinding never keeps setting the previous view
            // model. A null view model leaves the toggle with no listener at all.
            toggle.onValueChanged.RemoveAllListeners();

            if (viewModel != null)
            {
                toggle.onValueChanged.AddListener(visible =>
                {
                    SetVisible(viewModel, visible);
                });
            }
        }

        protected override void DoSetActiveSelf(IGameObjectViewModel viewModel)
        {
            // A null view model shows as unchecked. Toggle raises onValueChanged when isOn
            // changes, so the listener passes the same state back to SetVisible.
            gameObject.GetComponent<Toggle>().isOn = viewModel != null && viewModel.ActiveSelf;
        }

        protected override void DoSetText(IGameObjectViewModel viewModel)
        {
            TheButton.GetComponentInChildren<Text>().text = viewModel == null
                ? string.Empty
                : LimitText(viewModel.Name);
        }

        protected override void DoSetClickEvent(UnityAction onClick)
        {
            TheButton.GetComponent<Button>().onClick.AddListener(onClick);
        }

        private string LimitText(string text)
        {
            if (text.Length > m_maxChars)
            {
                return text.Substring(0, m_maxChars) + "...";
            }

            return text;
        }

        public void SetSelectable(Selectable selectable)
        {
            m_selectable = selectable;

            m_selectable.OnDeselected += OnDeselect;
            m_selectable.OnSelected += OnSelect;

            // The selection events only report later changes, so the indicator starts from the
            // current selection.
            SelectionIndicator.SetActive(m_selectHoverService.CurrentSelection == m_selectable);
        }

        private void OnDeselect()
        {
            SelectionIndicator.SetActive(false);
        }

        private void OnSelect()
        {
            SelectionIndicator.SetActive(true);
        }
    }
}
