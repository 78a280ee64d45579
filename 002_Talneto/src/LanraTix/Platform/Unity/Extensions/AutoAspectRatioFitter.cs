using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.Extensions
{
    /// <summary>
    /// Keeps an image's rect at its sprite's aspect ratio: the width is kept and the height follows.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class AutoAspectRatioFitter : MonoBehaviour
    {
        private void OnEnable() => SetDirty();

        public void SetDirty()
        {
            var sprite = GetComponent<Image>().sprite;
            if (sprite == null || sprite.rect.width <= 0) return;
            var rectTransform = (RectTransform)transform;
            var size = rectTransform.sizeDelta;
            rectTransform.sizeDelta = new Vector2(size.x, size.x * sprite.rect.height / sprite.rect.width);
        }
    }
}
