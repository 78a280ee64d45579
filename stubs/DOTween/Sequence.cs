// Stand-in for DG.Tweening.Sequence (DOTween): a timeline of nested tweens, intervals and callbacks.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool fired;
        }

        private readonly List<Item> m_Items = new List<Item>();
        private float m_LastStart;
        private int m_Loop = -1;

        internal Sequence() { easeType = Ease.Linear; }

        internal void Add(float at, Tween t, TweenCallback cb)
        {
            if (t != null)
            {
                DOTweenComponent.Remove(t);
                t.sequenceParent = this;
                t.isPlaying = true;
                duration = Math.Max(duration, at + t.delay + t.FullDuration);
            }
            else duration = Math.Max(duration, at);
            m_LastStart = at;
            m_Items.Add(new Item { start = at, tween = t, callback = cb });
        }

        internal float LastStart => m_LastStart;

        internal override void Startup() { }

        internal override void Apply(float easedTime, int loop)
        {
            if (loop != m_Loop && loopType != LoopType.Yoyo) foreach (var i in m_Items) i.fired = false;
            m_Loop = loop;
            foreach (var i in m_Items)
            {
                if (i.tween == null)
                {
                    if (easedTime < i.start) i.fired = false;
                    else if (!i.fired) { i.fired = true; OnTweenCallback(i.callback); }
                    continue;
                }
                var t = Math.Min(easedTime - i.start - i.tween.delay, i.tween.FullDuration);
                if (t < 0f && !i.tween.started) continue;
                t = Math.Max(0f, t);
                if (!i.tween.started || t != i.tween.fullPosition) i.tween.Goto(t);
            }
        }

        internal override void Deactivate()
        {
            foreach (var i in m_Items) if (i.tween != null && i.tween.active) i.tween.Deactivate();
            base.Deactivate();
        }
    }
}
