/*
 * Drives one shared modal dialog in four layouts: Ok/Cancel with a text answer, Ok/Apply/Cancel
 * with a text answer, Yes/No/Cancel, and Yes/No. Each Choice method stores its callbacks in
 * fields, shows only its own buttons, rewires their click listeners and opens the panel. Ok and
 * Apply pass on the answer captured at end edit, and every button except Apply hides the panel.
 * The dialog panel service's AR open request shows the Yes/No layout, and Update maps Enter and
 * Escape to Ok and Cancel.
 */
using Talneto.LanraTix.Platform.Core.Services;
using Talneto.LanraTix.Platform.Unity.Services.Interfaces;
using HSVPicker;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.AR.Dialogs
{
    public class ModalPanel : MonoBehaviour
    {
        public Text Question;
        public InputField Answer;
        public Image IconImage;
        public Button OkButton;
        public Button CancelButton;
        public Button YesButton;
        public Button NoButton;
        public Button ApplyButton;

        public GameObject ModalPanelObject;

        /// <summary>
        /// Filled lazily by Instance and shared by every caller.
        /// </summary>
        static ModalPanel instance;

        UnityAction<string> m_okAction;
        string m_answerText;
        UnityAction m_cancelAction;
        UnityAction<string> m_applyAction;
        IDialogPanelService m_dialogPanelService;

        public static ModalPanel Instance()
        {
            // Unity's bool conversion treats a destroyed instance as missing, so a new search
            // runs. If nothing is found, the message is logged and null is returned.
            if (!instance)
            {
                instance = FindFirstObjectByType<ModalPanel>();
                if (!instance)
                    Debug.Log("There needs to be one active ModalPanel script on a GameObject in your scene.");
            }

            return instance;
        }

        void Awake()
        {
            m_dialogPanelService = ServiceContainer.Instance.GetService<IDialogPanelService>();
            // The handler is held from Awake to OnDestroy, not from enable to disable, so the
            // service's requests still reach a disabled component.
            m_dialogPanelService.OpenPanelAR += ChoiceYesNo;
        }

        void OnDestroy()
        {
            m_dialogPanelService.OpenPanelAR -= ChoiceYesNo;
        }

        public void ChoiceOkCancel(string title, string question, string answer,
            UnityAction<string> okAction, UnityAction cancelAction)
        {
            m_okAction = okAction;
            m_cancelAction = cancelAction;

            // The panel is reused, so buttons left visible by the previous layout must be hidden.
            YesButton.gameObject.SetActive(false);
            NoButton.gameObject.SetActive(false);
            ApplyButton.gameObject.SetActive(false);

            ModalPanelObject.SetActive(true);

            // Clearing the listeners before adding one keeps repeated opens from stacking OnOk
            // calls.
            OkButton.onClick.RemoveAllListeners();
            OkButton.onClick.AddListener(OnOk);
            OkButton.gameObject.SetActive(true);

            CancelButton.onClick.RemoveAllListeners();
            CancelButton.onClick.AddListener(OnCancel);
            CancelButton.gameObject.SetActive(true);

            Question.text = question;
            SetupAnswerField(title, answer);
        }

        public void ChoiceOkApplyCancel(string title, string question, string answer,
            UnityAction<string> okAction, UnityAction<string> applyAction, UnityAction cancelAction)
        {
            m_okAction = okAction;
            m_cancelAction = cancelAction;
            m_applyAction = applyAction;

            YesButton.gameObject.SetActive(false);
            NoButton.gameObject.SetActive(false);

            ModalPanelObject.SetActive(true);

            OkButton.onClick.RemoveAllListeners();
            OkButton.onClick.AddListener(OnOk);
            OkButton.gameObject.SetActive(true);

            ApplyButton.onClick.RemoveAllListeners();
            ApplyButton.onClick.AddListener(OnApply);
            ApplyButton.gameObject.SetActive(true);

            CancelButton.onClick.RemoveAllListeners();
            CancelButton.onClick.AddListener(OnCancel);
            CancelButton.gameObject.SetActive(true);

            Question.text = question;
            SetupAnswerField(title, answer);
        }

        public void ChoiceYesNoCancel(string question,
            UnityAction yesAction, UnityAction noAction, UnityAction cancelAction)
        {
            // Only the cancel callback is stored. Yes and No get their callbacks as direct
            // listeners, with ClosePanel added after them, so the callback runs before the panel
            // hides.
            m_cancelAction = cancelAction;

            // Hides the answer field and leaves m_answerText unchanged.
            SetupAnswerField("", "", false);

            OkButton.gameObject.SetActive(false);
            ApplyButton.gameObject.SetActive(false);

            ModalPanelObject.SetActive(true);

            YesButton.onClick.RemoveAllListeners();
            YesButton.onClick.AddListener(yesAction);
            YesButton.onClick.AddListener(ClosePanel);
            YesButton.gameObject.SetActive(true);

            NoButton.onClick.RemoveAllListeners();
            NoButton.onClick.AddListener(noAction);
            NoButton.onClick.AddListener(ClosePanel);
            NoButton.gameObject.SetActive(true);

            CancelButton.onClick.RemoveAllListeners();
            CancelButton.onClick.AddListener(OnCancel);
            CancelButton.gameObject.SetActive(true);

            Question.text = question;
        }

        /// <summary>
        /// Shows neither Ok nor Cancel, so Enter and Escape leave the question open.
        /// </summary>
        public void ChoiceYesNo(string question, UnityAction yesAction, UnityAction noAction)
        {
            // The stored Ok, Apply and Cancel callbacks are left untouched, because their buttons
            // are hidden.
            Answer.gameObject.SetActive(false);

            OkButton.gameObject.SetActive(false);
            ApplyButton.gameObject.SetActive(false);
            CancelButton.gameObject.SetActive(false);

            ModalPanelObject.SetActive(true);

            YesButton.onClick.RemoveAllListeners();
            YesButton.onClick.AddListener(yesAction);
            YesButton.onClick.AddListener(ClosePanel);
            YesButton.gameObject.SetActive(true);

            NoButton.onClick.RemoveAllListeners();
            NoButton.onClick.AddListener(noAction);
            NoButton.onClick.AddListener(ClosePanel);
            NoButton.gameObject.SetActive(true);

            Question.text = question;
        }

        private void SetupAnswerField(string title, string answer, bool visible = true)
        {
            if (!visible)
            {
                Answer.gameObject.SetActive(false);
                return;
            }

            Answer.gameObject.SetActive(true);
            // The placeholder shows the title while the field is empty.
            Answer.placeholder.GetComponent<Text>().text = title;
            Answer.text = answer;
            // OK without an edit answers the text shown, not an earlier dialog's.
            m_answerText = answer;
            Answer.onEndEdit.RemoveAllListeners();
            Answer.onEndEdit.AddListener(OnEndEditListener);
            // The field is focused so the user can type right away.
            Answer.Select();
            Answer.ActivateInputField();
        }

        /// <summary>
        /// The answer is only captured on end edit, so Ok reports the text as of the last time
        /// editing finished, or the answer the dialog opened with if editing never ended.
        /// </summary>
        private void OnEndEditListener(string text)
        {
            m_answerText = text;
        }

        private void OnOk()
        {
            m_okAction?.Invoke(m_answerText);
            ClosePanel();
        }

        private void OnCancel()
        {
            m_cancelAction?.Invoke();
            ClosePanel();
        }

        private void OnApply()
        {
            // Apply leaves the panel open, so it can be pressed again with a later answer.
            m_applyAction?.Invoke(m_answerText);
        }

        private void ClosePanel()
        {
            // The stored callbacks stay in their fields after closing.
            ModalPanelObject.SetActive(false);
        }

        /// <summary>
        /// Enter and Escape press Ok and Cancel only while the shown dialog holds those buttons, so
        /// a closed panel or another dialog never runs an earlier dialog's stored callbacks.
        /// </summary>
        void Update()
        {
            if (OkButton.gameObject.activeInHierarchy && (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)))
            {
                OnOk();
            }

            if (CancelButton.gameObject.activeInHierarchy && Input.GetKeyDown(KeyCode.Escape))
            {
                OnCancel();
            }
        }
    }
}
