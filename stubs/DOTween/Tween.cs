// Stand-in for DG.Tweening.Tween (DOTween): a tween's timeline (delay, loops, ease, play state) and its callbacks.
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        public object target;
        public TweenCallback onUpdate, onComplete, onKill;
        internal TweenCallback onStart;

        internal float duration, delay, elapsedDelay, fullPosition;
        internal int loops = 1, completedLoops;
        internal LoopType loopType;
        internal Ease easeType = Ease.OutQuad;
        private const float EaseOvershoot = 1.70158f;
        internal UpdateType updateType;
        internal bool isIndependentUpdate, autoKill = true, isPlaying = true, isBackwards, started, isComplete;
        internal Sequence sequenceParent;
        internal UnityEngine.GameObject link;

        public bool active { get; internal set; } = true;

        // The full length: every loop, without the delay (an endless tween counts one loop).
        internal float FullDuration => loops < 0 ? duration : duration * loops;

        internal abstract void Startup();
        internal abstract void Apply(float easedTime, int loop);

        // Advances a running top-level tween by one frame's time.
        internal void Step(float dt)
        {
            if (!active || !isPlaying) return;
            if (link is not null && link == null) { this.Kill(); return; }
            if (elapsedDelay < delay && !isBackwards)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
            }
            var to = fullPosition + (isBackwards ? -dt : dt);
            if (isBackwards && to <= 0f)
            {
                Goto(0f);
                isPlaying = false; isBackwards = false;
                return;
            }
            Goto(to);
        }

        // Moves to a position on the whole timeline, applying the value and firing the callbacks passed.
        internal void Goto(float to)
        {
            if (!active) return;
            if (!started) { started = true; Startup(); OnTweenCallback(onStart); }
            var end = loops >= 0 && to >= FullDuration;
            fullPosition = Math.Max(0f, end ? FullDuration : to);
            int loop; float local;
            if (end) { loop = Math.Max(0, loops - 1); local = duration; }
            else if (duration <= 0f) { loop = 0; local = 0f; }
            else { loop = (int)(fullPosition / duration); local = fullPosition - loop * duration; }
            completedLoops = loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            var t = duration > 0f ? local / duration : 1f;
            Apply(EaseCurve.Evaluate(easeType, t, EaseOvershoot) * duration, loop);
            OnTweenCallback(onUpdate);
            if (end && !isComplete)
            {
                isComplete = true;
                if (sequenceParent == null) isPlaying = false;
                OnTweenCallback(onComplete);
                if (autoKill && sequenceParent == null) this.Kill();
            }
            else if (!end) isComplete = false;
        }

        // As DOTween's safe mode does, an error inside a callback is logged and the tween goes on.
        internal static void OnTweenCallback(TweenCallback callback)
        {
            try { callback?.Invoke(); }
            catch (Exception e) { UnityEngine.Debug.LogWarning("DOTween safe mode: an error inside a tween callback was taken care of: " + e.Message); }
        }

        internal virtual void Deactivate()
        {
            active = false;
            onKill?.Invoke();
        }
    }
}
