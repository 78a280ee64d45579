/*
 * Shows an on or off state on a Unity Button and forwards clicks without changing that state.
 * Awake hooks the click and draws the initial state, which is off until SetToggle is called.
 * SetToggle and SetTooltipText both redraw through ShowState.
 */
using System;
using Talneto.LanraTix.Systems.Tooltip;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.UIControl.Buttons
{
    /// <summary>
    /// A button with a toggled state. A click only raises OnClick; the owner decides the new state
    /// and sets it with SetToggle, which shows the on or off visuals and tooltip.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class ToggleButtonHelper : MonoBehaviour
    {
        [SerializeField] private GameObject m_toggledOnVisual;
        [SerializeField] private GameObject m_toggledOffVisual;
        [SerializeField] private TooltipOnObject m_tooltip;
        [SerializeField] private string m_tooltipTextOn;
        [SerializeField] private string m_tooltipTextOff;

        private Button m_button;

        public event Action OnClick;

        public bool IsToggledOn { get; private set; }

        public bool Interactable
        {
            get => Button.interactable;
            set => Button.interactable = value;
        }

        /// <summary>
        /// The button is cached on first use, so Interactable works even if it is called before
        /// Awake has run.
        /// </summary>
        private Button Button => m_button != null ? m_button : m_button = GetComponent<Button>();

        private void Awake()
        {
            Button.onClick.AddListener(Click);
            ShowState();
        }

        private void OnDestroy()
        {
            // This only unsubscribes if the button was ever fetched; otherwise no listener was
            // added.
            if (m_button != null) m_button.onClick.RemoveListener(Click);
        }

        private void Click() => OnClick?.Invoke();

        public void SetToggle(bool isOn)
        {
            IsToggledOn = isOn;
            ShowState();
        }

        public void SetTooltipText(string textOn, string textOff)
        {
            m_tooltipTextOn = textOn;
            m_tooltipTextOff = textOff;
            // Changing the texts redraws at once, so the tooltip shown matches the current state
            // without another SetToggle.
            ShowState();
        }

        private void ShowState()
        {
            // Each visual and the tooltip are optional; missing ones are skipped.
            if (m_toggledOnVisual != null) m_toggledOnVisual.SetActive(IsToggledOn);
            if (m_toggledOffVisual != null) m_toggledOffVisual.SetActive(!IsToggledOn);
            if (m_tooltip != null) m_tooltip.Text = IsToggledOn ? m_tooltipTextOn : m_tooltipTextOff;
        }
    }
}
