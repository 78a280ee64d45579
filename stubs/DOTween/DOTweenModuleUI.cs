// Stand-in for DG.Tweening.DOTweenModuleUI (DOTween's UI module): tweens of UI values.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class DOTweenModuleUI
    {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration)
            => ShortcutExtensions.On(target, () => target.color, x => target.color = x, new Color(0, 0, 0, endValue), duration,
                new ColorOptions { alphaOnly = true });

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Graphic target, Color endValue, float duration)
            => ShortcutExtensions.On<Color, Color, ColorOptions>(target, () => target.color, x => target.color = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration);

        /// <summary>
        /// The snapping argument is ignored in this stub, here and in every shortcut below that
        /// takes it, unlike DOTween, where true rounds the tweened values to whole numbers.
        /// </summary>
        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<Vector2, Vector2, VectorOptions>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.anchoredPosition.x,
                x => { var p = target.anchoredPosition; p.x = x; target.anchoredPosition = p; }, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.anchoredPosition.y,
                y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOAnchorPos3D(this RectTransform target, Vector3 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<Vector3, Vector3, VectorOptions>(target, () => target.anchoredPosition3D, x => target.anchoredPosition3D = x, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPos3DX(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.anchoredPosition3D.x,
                x => { var p = target.anchoredPosition3D; p.x = x; target.anchoredPosition3D = p; }, endValue, duration);

        public static TweenerCore<float, float, FloatOptions> DOAnchorPos3DY(this RectTransform target, float endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<float, float, FloatOptions>(target, () => target.anchoredPosition3D.y,
                y => { var p = target.anchoredPosition3D; p.y = y; target.anchoredPosition3D = p; }, endValue, duration);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOSizeDelta(this RectTransform target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<Vector2, Vector2, VectorOptions>(target, () => target.sizeDelta, x => target.sizeDelta = x, endValue, duration);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOPreferredSize(this LayoutElement target, Vector2 endValue, float duration, bool snapping = false)
            => ShortcutExtensions.On<Vector2, Vector2, VectorOptions>(target, () => new Vector2(target.preferredWidth, target.preferredHeight),
                x => { target.preferredWidth = x.x; target.preferredHeight = x.y; }, endValue, duration);
    }
}
