using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.ARRooms.WindowSystem
{
    /// <summary>
    /// An image in a window; the background takes the image's aspect ratio.
    /// </summary>
    public class Image2DContainer : ContentContainer
    {
        public Image MainImage;

        [SerializeField] private RectTransform m_background;

        /// <summary>Keeps the background's height and sets its width to match width:height.</summary>
        public void SetBackgroundRatio(int width, int height)
        {
            if (m_background == null || width <= 0 || height <= 0) return;
            var size = m_background.sizeDelta;
            m_background.sizeDelta = new Vector2(size.y * width / height, size.y);
        }
    }
}
