/*
 * Connects a web view's text fields to a keyboard and to voice dictation. On PCVR it switches on
 * the web view's own keyboard and disables itself. Otherwise it shows a non-native virtual
 * keyboard, or, when that is off, opens the system TouchScreenKeyboard whenever a web input field
 * gains focus; Update then relays its edits to the page as key presses. The dictation menu fills a
 * text label from speech input. With the copy toggle on, the next focused field receives that text
 * instead of opening the keyboard.
 */
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using Talneto.LanraTix.Platform.Unity.UIControl.Buttons;
using Talneto.LanraTixPlatform.Systems.InputSystem;
using Talneto.LanraTixPlatform.Systems.WebView;
using TMPro;
using UnityEngine;
using Vuplex.WebView;
using Zenject;

namespace Assets.Talneto.LanraTixHead.Systems.WebView {
    public class WebViewKeyboardHelper : MonoBehaviour {
        [SerializeField]
        private BaseWebViewPrefab m_webViewPrefab;

        [SerializeField]
        private BaseKeyboard m_virtualKeyboard;

        [SerializeField]
        private bool m_showNonNativeKeyboard;

        [SerializeField]
        private RectTransform m_voiceDictationMenu;

        [SerializeField]
        private ToggleButtonHelper m_startRecordingToggle;

        [SerializeField]
        private ToggleButtonHelper m_copyTextToggle;

        [SerializeField]
        private TMP_Text m_voiceInputText;

        [SerializeField]
        private bool m_isScreenWebView;

        private TouchScreenKeyboard m_keyboard;

        /// <summary>
        /// The text the system keyboard is expected to hold; edits are found by comparing against
        /// it. It starts as one space, so a backspace on an otherwise empty keyboard still shows up
        /// as a shorter string.
        /// </summary>
        private string m_defaultString = " ";

        private IWebViewService m_webViewService;
        private ApplicationType m_applicationType;
        private IInputService m_inputService;

        [Inject]
        private void Construct(IWebViewService webViewService, ApplicationType applicationType, IInputService inputService) {
            m_webViewService = webViewService;
            m_applicationType = applicationType;
            m_inputService = inputService;
        }

        private async void Awake() {
            if (m_applicationType == ApplicationType.PCVR) {
                m_webViewPrefab.KeyboardEnabled = true;
                enabled = false;
                m_virtualKeyboard.gameObject.SetActive(false);
                m_voiceDictationMenu.gameObject.SetActive(false);
                return;
            }
            
            m_virtualKeyboard.gameObject.SetActive(m_showNonNativeKeyboard);
            m_webViewPrefab.KeyboardEnabled = m_showNonNativeKeyboard;

            // Awaiting here defers the native-keyboard setting and all event hookups until the
            // WebView exists. Because Awake is async void, Unity carries on in the meantime.
            await m_webViewPrefab.WaitUntilInitialized();

            (m_webViewPrefab as IWithNativeOnScreenKeyboard)?.SetNativeOnScreenKeyboardEnabled(m_showNonNativeKeyboard);

            if (m_showNonNativeKeyboard == false) {
                m_webViewPrefab.WebView.FocusedInputFieldChanged += InputFieldChanged;
                m_webViewService.OnToggleWebView += OnWebViewToggled;
            }

            m_startRecordingToggle.OnClick += OnRecordClicked;
            m_copyTextToggle.OnClick += OnCopyClicked;
        }

        private void Update() {
            if (m_keyboard == null || m_showNonNativeKeyboard) {
                return;
            }
            
            // On Oculus the keyboard holds the whole field text. Growth sends each added
            // character; for example, going from "ab" to "abcd" sends c, then d. Shrinking sends
            // one backspace per missing character.
            if (m_applicationType == ApplicationType.OCULUS) {
                if (m_keyboard.text.Length > m_defaultString.Length) {
                    var newText = m_keyboard.text.Substring(m_defaultString.Length, m_keyboard.text.Length - m_defaultString.Length);

                    for (int i = 0; i < newText.Length; i++) {
                        m_webViewPrefab.WebView.SendKey(newText[i].ToString());        
                    }

                    m_defaultString = m_keyboard.text;
                    return;
                }

                if (m_keyboard.text.Length < m_defaultString.Length) {
                    for (int i = 0; i < m_defaultString.Length - m_keyboard.text.Length; i++) {
                        m_webViewPrefab.WebView.SendKey(KeyCode.Backspace.ToString());    
                    }
                    
                    m_defaultString = m_keyboard.text;
                    return;
                }
            }
            else {
                // On other platforms the keyboard is reset to the single-space default every
                // frame. Anything after that first character was typed since the last frame, and
                // an empty text means the space was deleted.
                if (m_keyboard.text.Length >= 2) {
                    var tempString = m_keyboard.text;
                    var newKeyboardText = tempString.Substring(1, tempString.Length - 1);
                    m_webViewPrefab.WebView.SendKey(newKeyboardText);
                }
                else if (m_keyboard.text.Length == 0) {
                    m_webViewPrefab.WebView.SendKey(KeyCode.Backspace.ToString());
                }

                m_keyboard.text = m_defaultString;
            }
        }

        private void OnDestroy() {
            if (m_showNonNativeKeyboard == false && m_webViewPrefab.WebView != null) {
                m_webViewPrefab.WebView.FocusedInputFieldChanged -= InputFieldChanged;
            }

            m_webViewService.OnToggleWebView -= OnWebViewToggled;
            m_copyTextToggle.OnClick -= OnCopyClicked;
        }

        /// <summary>
        /// Each click flips the toggle. Turning it on starts speech recognition that writes its
        /// results into the label; turning it off stops it.
        /// </summary>
        private void OnRecordClicked() {
            m_startRecordingToggle.SetToggle(!m_startRecordingToggle.IsToggledOn);

            if (m_startRecordingToggle.IsToggledOn) {
                m_inputService.RequestSpeechToText(SetVoiceText);
            }
            else {
                m_inputService.StopSpeechToText();
            }
        }

        private void SetVoiceText(string text) {
            m_voiceInputText.text = text;
        }

        /// <summary>
        /// Switching copy off also stops any running dictation and clears the record toggle.
        /// </summary>
        private void OnCopyClicked() {
            m_copyTextToggle.SetToggle(!m_copyTextToggle.IsToggledOn);

            if (m_copyTextToggle.IsToggledOn == false) {
                m_startRecordingToggle.SetToggle(false);
                m_inputService.StopSpeechToText();
            }
        }


        /// <summary>
        /// Runs on WebView focus changes. With the copy toggle on, focusing a field types the
        /// dictated text into it key by key and skips opening the keyboard.
        /// </summary>
        private async void InputFieldChanged(object sender, FocusedInputFieldChangedEventArgs e) {
            if (e.Type != FocusedInputFieldType.None && m_copyTextToggle.IsToggledOn) {
                string textToType = m_voiceInputText.text;

                for (int j = 0; j < textToType.Length; j++) {
                    m_webViewPrefab.WebView.SendKey(char.ToString(textToType[j]));

                    m_copyTextToggle.SetToggle(false);
                    m_voiceInputText.text = string.Empty;
                }
                
                return;
            }

            bool isActiveElement = e.Type != FocusedInputFieldType.None;

            if (isActiveElement) {
                if (m_applicationType == ApplicationType.OCULUS) {
                    // On Oculus the keyboard is seeded with the field's current value, or with its
                    // inner text for elements without a value. This way the length comparison in
                    // Update starts from what the page already holds.
                    var result = await m_webViewPrefab.WebView.ExecuteJavaScript("document.activeElement.value !== undefined ? document.activeElement.value : document.activeElement.innerText");
                    m_defaultString = result;
                }

                m_keyboard = TouchScreenKeyboard.Open(m_defaultString, TouchScreenKeyboardType.Default, false, false, true, false);
            }
            else {
                // Losing focus closes the keyboard and drops the reference, which also stops
                // Update from relaying.
                if (isActiveElement == false && m_keyboard != null) {
                    m_keyboard.active = false;
                    m_keyboard.text = string.Empty;
                    m_keyboard = null;
                }
            }
        }

        /// <summary>
        /// Closing the web view shuts any open system keyboard the same way that losing focus does.
        /// </summary>
        private void OnWebViewToggled(bool isActive, bool openedInSafeMode, bool openScreenWebView) {
            if (m_keyboard != null && isActive == false) {
                m_keyboard.active = false;
                m_keyboard.text = string.Empty;
                m_keyboard = null;
            }
        }
    }
}
