/*
 * Copies the input field's text into a separate display text every frame. The display therefore
 * always matches what was typed.
 */
using TMPro;
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.MRTK.UIControl.SignIn
{
    public class PasswordTextFieldHelper : MonoBehaviour
    {
        public TMP_InputField InputField;
        public TMP_Text ShowResultField;

        private void Start()
        {
            InputField.onValueChanged.AddListener(OnValueChanged);
        }

        private void OnDestroy()
        {
            InputField.onValueChanged.RemoveListener(OnValueChanged);
        }

        /// <summary>
        /// Runs every frame, so the display updates even when the text is set from code without
        /// raising events.
        /// </summary>
        private void Update()
        {
            ShowResultField.text = InputField.text;
        }

        private void OnValueChanged(string text)
        {
        }
    }
}
