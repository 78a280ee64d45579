// Stand-in for DG.Tweening.DOTween (DOTween): creates tweens and sequences and kills them by target or id.
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening
{
    public class DOTween
    {
        /// <summary>
        /// Only float, Vector3 and Color get To here; DOTween also tweens int, Vector2 and more.
        /// </summary>
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => ApplyTo<float, float, FloatOptions>(getter, setter, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
            => ApplyTo<Vector3, Vector3, VectorOptions>(getter, setter, endValue, duration);

        public static TweenerCore<Color, Color, ColorOptions> To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
            => ApplyTo<Color, Color, ColorOptions>(getter, setter, endValue, duration);

        internal static TweenerCore<T1, T2, TOptions> ApplyTo<T1, T2, TOptions>(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration,
            TOptions options = default) where TOptions : struct, IPlugOptions
        {
            var t = new TweenerCore<T1, T2, TOptions>
            {
                getter = getter, setter = setter, endValue = endValue, duration = duration, plugOptions = options
            };
            DOTweenComponent.Add(t);
            return t;
        }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            DOTweenComponent.Add(s);
            return s;
        }

        public static int Kill(object targetOrId, bool complete = false)
        {
            var n = 0;
            foreach (var t in System.Linq.Enumerable.ToArray(DOTweenComponent.Tweens))
                if (t.active && Equals(t.target, targetOrId)) { t.Kill(complete); n++; }
            return n;
        }
    }
}
