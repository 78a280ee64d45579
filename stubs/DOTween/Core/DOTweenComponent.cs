// Stand-in for DG.Tweening.Core.DOTweenComponent (DOTween): the hidden object, created with the first tween and
// kept across scenes, that steps the running tweens each frame with the engine's time. As DOTween's safe mode does, a
// tween whose value can't be set (its target destroyed, say) is killed with a warning and the others still step.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class DOTweenComponent : MonoBehaviour
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();
        private static DOTweenComponent s_Instance;

        internal static IReadOnlyList<Tween> Tweens => s_Tweens;

        internal static void Add(Tween t)
        {
            if (s_Instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                s_Instance = go.AddComponent<DOTweenComponent>();
            }
            s_Tweens.Add(t);
        }

        internal static void Remove(Tween t) => s_Tweens.Remove(t);

        private static void StepAll(UpdateType type, float dt, float unscaledDt)
        {
            foreach (var t in s_Tweens.ToArray())
                if (t.updateType == type && t.active)
                    try { t.Step(t.isIndependentUpdate ? unscaledDt : dt); }
                    catch (System.Exception e) { Debug.LogWarning("DOTween safe mode: " + e.Message); t.Kill(); }
        }

        private void Update() => StepAll(UpdateType.Normal, Time.deltaTime, Time.unscaledDeltaTime);
        private void LateUpdate() => StepAll(UpdateType.Late, Time.deltaTime, Time.unscaledDeltaTime);
        private void FixedUpdate() => StepAll(UpdateType.Fixed, Time.fixedDeltaTime, Time.fixedUnscaledDeltaTime);
    }
}
