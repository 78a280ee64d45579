/*
 * Sets the label's font size every frame from the button's width, at one point per 20 units of
 * width.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.AR.Controls
{
    public class ButtonWithImage : MonoBehaviour
    {
        public Button TheButton;
        public GameObject TheImage;
        public TextMeshProUGUI Text;

        void Update()
        {
            var width = GetComponent<RectTransform>().rect.width;
            var percent = width/28d;

            // A width of 280 gives percent 10 and a size of 28 * 10 / 20 = 14.
            Text.fontSize = (int) (28 * percent/20);
        }
    }
}
