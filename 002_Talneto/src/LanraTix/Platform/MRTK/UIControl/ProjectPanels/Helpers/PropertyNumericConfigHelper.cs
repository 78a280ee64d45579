/*
 * Drives a numeric keypad: button presses build m_numberEntry, and each change is mirrored to
 * PinLabel. OnValueUpdated fires whenever the entry parses as a float. Submit raises OnSubmit with
 * the parsed value or a fallback, and cancel raises OnCancelled and hides the keypad. Hiding
 * deactivates the GameObject, which runs OnDisable and clears every listener, so subscribers must
 * attach again after each Show.
 */
namespace Talneto.LanraTix.Platform.MRTK.UIControl.ProjectPanels.Helpers
{
    using System;
    using System.Globalization;
    using TMPro;
    using UnityEngine;
    public class PropertyNumericConfigHelper : MonoBehaviour
    {
        public event Action<float> OnValueUpdated;
        public event Action<float> OnSubmit;
        public event Action OnCancelled;
        /// <summary>
        /// Current keypad text. UpdatePinLabel keeps it non-null, storing an empty string for null
        /// or empty input.
        /// </summary>
        private string m_numberEntry = string.Empty;

        public TextMeshPro PinLabel;
        public GameObject CancelButton;
        public GameObject MinusButton;
        private bool m_isLogarithmicMode;
        private void OnDisable()
        {
            ClearEventListeners();
        }
        public void Show()
        {
            gameObject.SetActive(true);
        }
        public void Hide()
        {
            gameObject.SetActive(false);
            UpdatePinLabel(string.Empty);
        }

        public void OnClearAllClicked()
        {
            UpdatePinLabel(string.Empty);
        }

        public void OnClearClicked()
        {
            // Backspace on an empty entry is ignored. Otherwise it drops the last character and
            // re-parses.
            if (m_numberEntry.Length < 1)
                return;

            UpdatePinLabel(m_numberEntry.Remove(m_numberEntry.Length - 1, 1));
        }

        public void SetCurrentNumber(string nr, bool setLogarithmicMode = false)
        {
            m_isLogarithmicMode = setLogarithmicMode;
            // Logarithmic mode hides the minus button, since negative input is not offered there.
            // An empty nr only sets the mode and leaves the current entry.
            MinusButton.SetActive(!m_isLogarithmicMode);
            if (string.IsNullOrEmpty(nr))
                return;
            UpdatePinLabel(nr);
        }
        public void OnPressed(string nr)
        {
            // A second decimal point is ignored, so "1.5" plus "." stays "1.5".
            if (nr == "." && m_numberEntry.Contains(nr))
                return;
            // Allow only leading minus
            if (nr == "-")
            {
                // Minus toggles the sign: "12" becomes "-12", and "-12" becomes "12" by removing
                // the first character.
                var updated = m_numberEntry.Contains('-')
                    ? m_numberEntry.Remove(0, 1)
                    : nr + m_numberEntry;
                UpdatePinLabel(updated);
                return;
            }
            UpdatePinLabel(m_numberEntry + nr);
        }

        private void UpdatePinLabel(string requestedValue)
        {
            m_numberEntry = string.IsNullOrEmpty(requestedValue) ? "" : requestedValue;

            // A lone minus sign is stored and displayed but not parsed, so no OnValueUpdated fires
            // for it.
            if (requestedValue == "-")
            {
                PinLabel.text = requestedValue;
                return;
            }

            PinLabel.text = m_numberEntry;

            // Parsing uses the invariant culture with thousands separators allowed, so "1,000"
            // raises 1000 and "1.5" raises 1.5.
            if (!string.IsNullOrEmpty(m_numberEntry) &&
                float.TryParse(m_numberEntry, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out float valueFloat))
            {
                OnValueUpdated?.Invoke(valueFloat);
            }
        }

        public void ClearEventListeners()
        {
            OnValueUpdated = null;
            OnCancelled = null;
            OnSubmit = null;
        }

        public void OnSubmitPressed()
        {
            // An empty or unparsable entry submits 0.
            float value = string.IsNullOrEmpty(m_numberEntry) ||
                          !float.TryParse(m_numberEntry, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var parsedValue)
                ? 0
                : parsedValue;
            // In logarithmic mode, a zero becomes 0.01 before OnSubmit is raised.
            value = m_isLogarithmicMode && value == 0 ? 0.01f : value;
            OnSubmit?.Invoke(value);
        }

        public void OnCancelledClicked()
        {
            OnCancelled?.Invoke();
            Hide();
        }
    }
}
