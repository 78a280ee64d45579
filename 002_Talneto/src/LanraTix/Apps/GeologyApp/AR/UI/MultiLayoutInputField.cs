/*
 * Wraps a pair of TMP input fields that share one text value. An edit in either field calls
 * SetText, which stores the value and copies it to both fields. The equality check skips a field
 * that already holds the value, so the copy does not echo back.
 */
using TMPro;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultiLayoutInputField : MultilayoutUIObject<TMP_InputField>
    {
        private string lastText = "";

        public string Text { 
            get => lastText; 
            set => SetText(value);
        }

        protected override void DoInit()
        {
            base.DoInit();
            PortraitObject?.onValueChanged.AddListener(SetText);
            LandscapeObject?.onValueChanged.AddListener(SetText);
        }

        public void SetText(string value)
        {
            lastText = value;
            SetOnBoth(x => { if (x.text == value) return; x.text = value; });
        }
    }
}
