// Stand-in for UnityEngine.Gradient (Unity engine): colour and alpha keys, evaluated by linear blending.
using System;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    [Serializable]
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    public enum GradientMode { Blend, Fixed, PerceptualBlend }

    [Serializable]
    public class Gradient
    {
        private GradientColorKey[] m_Colors = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        private GradientAlphaKey[] m_Alphas = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

        public GradientColorKey[] colorKeys { get => (GradientColorKey[])m_Colors.Clone(); set => m_Colors = value.OrderBy(k => k.time).ToArray(); }
        public GradientAlphaKey[] alphaKeys { get => (GradientAlphaKey[])m_Alphas.Clone(); set => m_Alphas = value.OrderBy(k => k.time).ToArray(); }
        public GradientMode mode { get; set; }


        public Color Evaluate(float time)
        {
            var c = Sample(m_Colors.Select(k => (k.time, (Vector4)k.color)).ToArray(), time);
            var a = Sample(m_Alphas.Select(k => (k.time, new Vector4(k.alpha, 0f, 0f, 0f))).ToArray(), time);
            return new Color(c.x, c.y, c.z, a.x);
        }

        private Vector4 Sample((float t, Vector4 v)[] keys, float time)
        {
            if (keys.Length == 0) return Vector4.one;
            if (time <= keys[0].t) return keys[0].v;
            for (int i = 1; i < keys.Length; i++)
                if (time <= keys[i].t)
                {
                    if (mode == GradientMode.Fixed) return keys[i].v;
                    var f = (time - keys[i - 1].t) / Math.Max(keys[i].t - keys[i - 1].t, 1e-6f);
                    return keys[i - 1].v + (keys[i].v - keys[i - 1].v) * f;
                }
            return keys[keys.Length - 1].v;
        }
    }
}
