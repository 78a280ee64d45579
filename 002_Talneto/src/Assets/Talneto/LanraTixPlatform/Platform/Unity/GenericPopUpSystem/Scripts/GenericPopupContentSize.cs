/*
 * Every frame, matches this RectTransform's height to its child's height while keeping its own
 * width.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTixPlatform.Platform.Unity.GenericPopUpSystem.Scripts
{
    public class GenericPopupContentSize : MonoBehaviour
    {
        [SerializeField]
        private RectTransform size;

        [SerializeField]
        private RectTransform sizeChild;

        public void Update()
        {
            size.sizeDelta = new Vector2(size.sizeDelta.x, sizeChild.sizeDelta.y);
        }
    }
}
