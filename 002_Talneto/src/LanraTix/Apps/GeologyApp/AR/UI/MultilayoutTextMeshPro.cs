/*
 * Sets the same text on both TextMeshPro labels of a layout pair. The write-only text property
 * sends assignments to SetText.
 */
using TMPro;
using UnityEngine;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [System.Serializable]
    public class MultilayoutTextMeshPro : MultilayoutUIObject<TextMeshProUGUI>
    {
        //Must be public for binding
        public string text {set=>SetText(value); }

        public void SetText(string value)
        {
            SetOnBoth(x => x.text = value);
        }
    }
}
