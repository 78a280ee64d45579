/*
 * Extends Unity's ContentSizeFitter so that, after the base fitter sizes the RectTransform to its
 * content, the size is capped. MaxType picks the cap: either the fixed Max vector or the current
 * rect size of another RectTransform. The cap is applied in each layout pass, right after the base
 * call, and only on axes whose fit mode is not Unconstrained. [ExecuteAlways] makes it run in edit
 * mode too.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    [ExecuteAlways]
    public class ContentSizeFitterWithMaximum : ContentSizeFitter
    {
        public enum ContentMaximumType
        {
            Absolute,
            TargetRect
        }

        public Vector2 Max;
        public ContentMaximumType MaxType;
        public RectTransform maxSizeRect;
        RectTransform rectTrans;

        /// <summary>
        /// Caches the RectTransform that both capping methods resize, so they need Awake to have
        /// run first.
        /// </summary>
        protected override void Awake()
        {
            rectTrans = GetComponent<RectTransform>();
        }

        public override void SetLayoutHorizontal()
        {
            base.SetLayoutHorizontal();
            // Each layout pass caps both axes, not only the one the base call just sized.
            if (MaxType == ContentMaximumType.TargetRect)
                SetRelativeToOtherRect();
            switch (MaxType)
            {
                case ContentMaximumType.Absolute:
                    SetAbsoluteSize();
                    break;
            }
        }

        public override void SetLayoutVertical()
        {
            base.SetLayoutVertical();
            if (MaxType == ContentMaximumType.TargetRect)
                SetRelativeToOtherRect();
            switch (MaxType)
            {
                case ContentMaximumType.Absolute:
                    SetAbsoluteSize();
                    break;
            }
        }

        public void SetRelativeToOtherRect()
        {
            // Without a target rect no cap is applied and the content size stands.
            if (maxSizeRect == null)
                return;

            var size = rectTrans.rect;
            if (rectTrans.rect.size.x > maxSizeRect.rect.size.x && horizontalFit != FitMode.Unconstrained)
                rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, maxSizeRect.rect.size.x);

            if (rectTrans.rect.size.y > maxSizeRect.rect.size.y && verticalFit != FitMode.Unconstrained)
                rectTrans.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, maxSizeRect.rect.size.y);
        }

        public void SetAbsoluteSize()
        {
            // Works on sizeDelta, which equals the rect size when the anchors coincide; e.g. Max
            // (300, 200) and sizeDelta (450, 120), with both axes fitted, give (300, 120).
            var size = rectTrans.sizeDelta;

            if (size.x > Max.x && horizontalFit != FitMode.Unconstrained) size.x = Max.x;
            if (size.y > Max.y && verticalFit != FitMode.Unconstrained) size.y = Max.y;

            rectTrans.sizeDelta = size;
        }
    }
}
