/*
 * Shows a labelled toggle bound through ModelConnectionBehaviour to a boolean model value, and
 * also supports manual setup with a title, subtitle and click callback. UpdateUI pulls visibility,
 * label text and value from UiConnection. m_isUpdating is raised during that refresh so that
 * clicks reported while the toggle is being set are ignored. Clicks flip the toggle and invoke the
 * callback; Initialize subscribes to the button and Cleanup unsubscribes.
 */
using System;
using Talneto.LanraTix.Platform.Unity.UIControl;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using TMPro;
using UnityEngine;

namespace Talneto.LanraTixPlatform.Systems.CoreTable.Scripts
{
    public class CoreTableFilterToggle : ModelConnectionBehaviour<bool>
    {
        [SerializeField]
        private TMP_Text m_label;

        [SerializeField]
        private ToggleButtonHelper m_toggleButton;

        private bool m_isUpdating;
        private Action m_clickAction;
        private string m_labelText;
        private string m_infoText;


        public bool IsToggled => m_toggleButton.IsToggledOn;

        protected override void UpdateUI()
        {
            m_isUpdating = true;
            // When the base class's active condition fails, the object is hidden and nothing else
            // is refreshed; the flag is lowered before returning.
            if (!EvaluateConditionActiveSelf())
            {
                this.gameObject.SetActive(false);
                m_isUpdating = false;
                return;
            }
            this.gameObject.SetActive(UiConnection.IsActive);
            m_labelText = UiConnection.Text;
            SetLabelText();
            // Setting the toggle here happens while m_isUpdating is true, so ToggleClicked ignores
            // any click it triggers.
            m_toggleButton.SetToggle(UiConnection.GetValue());
            m_isUpdating = false;
        }

        public void SetToggle(bool state)
        {
            m_toggleButton.SetToggle(state);
        }

        public void Initialize(string title, string subtitle, Action clickAction)
        {
            m_labelText = title;
            SetInfoText(subtitle);
            m_clickAction = clickAction;
            this.m_toggleButton.OnClick += this.ToggleClicked;
            SetLabelText();
        }

        public void SetInfoText(string text)
        {
            this.m_infoText = text;
        }

        private void SetLabelText()
        {
            // Builds the title, then "| ", then the subtitle, e.g. "Depth" and "m" give "Depth|
            // m". An empty title drops the subtitle too, leaving the label empty.
            var seperator = string.IsNullOrEmpty(m_labelText) ? "" : "| " + m_infoText;
            m_label.text = m_labelText + seperator;
        }

        protected override void Cleanup()
        {
            this.m_toggleButton.OnClick -= this.ToggleClicked;
        }

        /// <summary>
        /// Registers no UI-changed action; clicks are reported only through the callback given to
        /// Initialize.
        /// </summary>
        protected override void SetUIChangedAction()
        {
        }

        private void ToggleClicked()
        {
            if (m_isUpdating)
            {
                return;
            }
            // The toggle flips before the callback runs, so the callback sees the new IsToggled.
            SetToggle(!m_toggleButton.IsToggledOn);
            m_clickAction?.Invoke();
        }
    }
}
