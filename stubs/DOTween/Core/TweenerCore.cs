// Stand-in for DG.Tweening.Core.TweenerCore (DOTween): tweens a value of type T1 read and written through
// a getter and setter, interpolated as T2 (Euler angles for rotations), from its value at start to the end value.
using System;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue, endValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;

        internal static readonly Func<T2, T2, float, T2> Lerp = (Func<T2, T2, float, T2>)MakeLerp();

        private static object MakeLerp()
        {
            if (typeof(T2) == typeof(float)) return (Func<float, float, float, float>)((a, b, t) => a + (b - a) * t);
            if (typeof(T2) == typeof(Vector2)) return (Func<Vector2, Vector2, float, Vector2>)((a, b, t) => a + (b - a) * t);
            if (typeof(T2) == typeof(Vector3)) return (Func<Vector3, Vector3, float, Vector3>)((a, b, t) => a + (b - a) * t);
            if (typeof(T2) == typeof(Quaternion)) return (Func<Quaternion, Quaternion, float, Quaternion>)Quaternion.SlerpUnclamped;
            if (typeof(T2) == typeof(Color))
                return (Func<Color, Color, float, Color>)((a, b, t) =>
                    new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t));
            throw new NotSupportedException("No tween plugin for " + typeof(T2));
        }

        private static T2 ToT2(T1 v) => v is Quaternion q && typeof(T2) == typeof(Vector3) ? (T2)(object)q.eulerAngles : (T2)(object)v;
        private static T1 ToT1(T2 v) => v is Vector3 e && typeof(T1) == typeof(Quaternion) ? (T1)(object)Quaternion.Euler(e) : (T1)(object)v;

        internal override void Startup()
        {
            if (!hasFrom) startValue = ToT2(getter());
            if (plugOptions is QuaternionOptions { rotateMode: RotateMode.Fast } && startValue is Vector3 s && endValue is Vector3 e)
            {
                // The shortest way round on each axis.
                for (var i = 0; i < 3; i++) e[i] = s[i] + Mathf.DeltaAngle(s[i], e[i]);
                endValue = (T2)(object)e;
            }
        }

        internal override void Apply(float easedTime, int loop)
        {
            var v = Lerp(startValue, endValue, duration > 0f ? easedTime / duration : 1f);
            if (plugOptions is ColorOptions { alphaOnly: true } && v is Color c && getter() is Color live)
            {
                live.a = c.a;
                setter((T1)(object)live);
            }
            else setter(ToT1(v));
        }

        // Starts from the given value (from the end value, going to the current one, when none is given).
        internal void SetFrom(T2 from, bool setImmediately, bool toCurrent)
        {
            if (toCurrent) endValue = ToT2(getter());
            startValue = from;
            hasFrom = true;
            if (setImmediately) Apply(0f, 0);
        }
    }
}
