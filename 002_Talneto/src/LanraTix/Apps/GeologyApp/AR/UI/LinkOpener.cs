/*
 * Opens the URL of a TextMeshPro link when the user clicks or taps it. Each click is hit-tested
 * against the text's links, and the ID of the link that was hit goes to Application.OpenURL. A
 * click outside every link does nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

namespace Talneto.LanraTix.Apps.GeologyApp.AR.UI
{
    [RequireComponent(typeof(TMP_Text))]
    public class LinkOpener : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            TMP_Text pTextMeshPro = GetComponent<TMP_Text>();
            int linkIndex = TMP_TextUtilities.FindIntersectingLink(pTextMeshPro, eventData.position, null);
            if (linkIndex != -1)
            { // was a link clicked?
                TMP_LinkInfo linkInfo = pTextMeshPro.textInfo.linkInfo[linkIndex];
                Application.OpenURL(linkInfo.GetLinkID());
            }
        }
    }
}
