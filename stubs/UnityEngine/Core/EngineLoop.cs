// The engine stand-in's frame loop (Unity engine's player loop): the start program and the tests drive the engine through
// this class. RunFrame() runs one frame: time advances a fixed step, input is applied, pending scene loads are done,
// FixedUpdate, Start (before a script's first Update), Update, async continuations posted to the loop's
// SynchronizationContext, Invoke timers, coroutines, LateUpdate, deferred Destroy, WaitForEndOfFrame.
// Run(maxFrames) runs frames until Application.Quit() or the frame limit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<Component> s_Behaviours = new List<Component>();
        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, double due, float repeat)> s_Invokes = new List<(MonoBehaviour, string, double, float)>();
        private static readonly List<(double due, Action action)> s_Delayed = new List<(double, Action)>();
        private static readonly List<Object> s_DestroyQueue = new List<Object>();
        private static EngineSynchronizationContext s_Context = new EngineSynchronizationContext();
        private static double s_FixedAccumulator;

        /// <summary>Game time a frame advances when Time.captureDeltaTime is not set (seconds, before Time.timeScale).</summary>
        public static float frameDeltaTime { get; set; } = 1f / 60f;
        /// <summary>When true, Run() sleeps so that frames do not run faster than frameDeltaTime in real time.</summary>
        public static bool paceToRealTime { get; set; }
        /// <summary>The SynchronizationContext that runs posted continuations on the loop thread each frame.</summary>
        public static SynchronizationContext synchronizationContext => s_Context;

        /// <summary>Runs frames until Application.Quit() is called or maxFrames (when above 0) frames ran; returns the frames run.</summary>
        public static int Run(int maxFrames = 0)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            int frames = 0;
            while (!Application.s_QuitRequested && (maxFrames <= 0 || frames < maxFrames))
            {
                RunFrame();
                frames++;
                if (paceToRealTime)
                {
                    var ahead = frames * (double)frameDeltaTime - clock.Elapsed.TotalSeconds;
                    if (ahead > 0.001) Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
            return frames;
        }

        /// <summary>Runs one frame of the engine on the calling thread.</summary>
        public static void RunFrame()
        {
            s_Context.Install();
            var dt = Time.captureDeltaTime > 0f ? Time.captureDeltaTime : frameDeltaTime;
            Time.frameCount++;
            Time.s_UnscaledDeltaTime = dt;
            Time.s_DeltaTime = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.timeAsDouble += Time.s_DeltaTime;

            UpdateInput();
            SceneManagement.SceneManager.ProcessPending();

            s_FixedAccumulator += Time.s_DeltaTime;
            if (Time.fixedDeltaTime > 0f)
                while (s_FixedAccumulator >= Time.fixedDeltaTime)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    Time.s_InFixed = true;
                    try { Phase("FixedUpdate"); StepCoroutines(w => w is WaitForFixedUpdate); }
                    finally { Time.s_InFixed = false; }
                }

            foreach (var c in s_Behaviours.ToArray())
                if (!c.m_Started && c.m_EnabledCalled && !c.m_Destroyed)
                {
                    c.m_Started = true;
                    Lifecycle.Send(c, "Start");
                }
            Phase("Update");
            s_Context.Pump();
            RunTimers();
            StepCoroutines(w => !(w is WaitForEndOfFrame || w is WaitForFixedUpdate));
            Phase("LateUpdate");
            ProcessDestroys();
            StepCoroutines(w => w is WaitForEndOfFrame);
            ProcessDestroys();
        }

        /// <summary>Destroys every object but the registered assets at once and clears timers, coroutines, time, scenes and
        /// a quit request: a fresh engine for the next test. Registered scene builders and resources stay. The old context is
        /// dropped: continuations of the ended run no longer run in the next one's frames.</summary>
        public static void Reset()
        {
            s_Context = new EngineSynchronizationContext();
            foreach (var go in GameObject.s_All.ToArray()) if (go.transform.parent is null && go != Resources.s_Holder) go.DestroyNow();
            foreach (var so in ScriptableObject.s_All.ToArray()) if (!Resources.Holds(so)) so.DestroyNow();
            s_Behaviours.Clear(); s_Coroutines.Clear(); s_Invokes.Clear(); s_Delayed.Clear(); s_DestroyQueue.Clear();
            Time.frameCount = 0; Time.timeAsDouble = 0; Time.timeScale = 1f;
            s_FixedAccumulator = 0;
            Application.s_QuitRequested = false;
            SceneManagement.SceneManager.ResetScenes();
            InputSystem.InputAction.s_Bound.Clear();
            Microphone.s_Devices.Clear();
        }

        private static void Phase(string message)
        {
            foreach (var c in s_Behaviours.ToArray())
                if (c.m_EnabledCalled && c.m_Started && !c.m_Destroyed && Lifecycle.Has(c, message)) Lifecycle.Send(c, message);
        }

        private static void UpdateInput()
        {
            // As in Unity, an action callback that throws is logged and the frame's input still moves on.
            try { InputSystem.InputSystem.Update(); } catch (Exception e) { Debug.LogException(e); }
            Input.NewFrame();
        }

        // Scripts run in [DefaultExecutionOrder] order, then in the order they were added.
        internal static void Register(Component c)
        {
            if (!(c is MonoBehaviour)) return;
            var order = Lifecycle.Order(c.GetType());
            var i = s_Behaviours.Count;
            while (i > 0 && Lifecycle.Order(s_Behaviours[i - 1].GetType()) > order) i--;
            s_Behaviours.Insert(i, c);
        }

        internal static void Forget(Component c)
        {
            s_Behaviours.Remove(c);
            if (c is MonoBehaviour mb) { StopCoroutines(mb, _ => true); CancelInvoke(mb, null); }
        }

        internal static void QueueDestroy(Object obj) { if (!s_DestroyQueue.Contains(obj)) s_DestroyQueue.Add(obj); }

        private static void ProcessDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                var batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (var o in batch) if (!o.m_Destroyed) o.DestroyNow();
            }
        }

        internal static void Delay(float seconds, Action action) => s_Delayed.Add((Time.timeAsDouble + seconds, action));

        // Invoke
        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) => s_Invokes.Add((owner, method, Time.timeAsDouble + Math.Max(0f, time), repeat));
        internal static void CancelInvoke(MonoBehaviour owner, string method) => s_Invokes.RemoveAll(i => i.owner == (object)owner && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour owner, string method) => s_Invokes.Any(i => i.owner == (object)owner && (method == null || i.method == method));

        private static void RunTimers()
        {
            var now = Time.timeAsDouble;
            foreach (var d in s_Delayed.Where(d => d.due <= now).ToList())
            {
                s_Delayed.Remove(d);
                try { d.action(); } catch (Exception e) { Debug.LogException(e); }
            }
            foreach (var inv in s_Invokes.Where(i => i.due <= now).ToList())
            {
                var index = s_Invokes.IndexOf(inv);
                if (index < 0) continue;
                if (inv.repeat > 0f) s_Invokes[index] = (inv.owner, inv.method, inv.due + inv.repeat, inv.repeat);
                else s_Invokes.RemoveAt(index);
                if (inv.owner.m_Destroyed) continue;
                if (inv.repeat > 0f && !inv.owner.isActiveAndEnabled) continue;
                Lifecycle.Send(inv.owner, inv.method);
            }
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            var co = new Coroutine(owner, routine, method);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var co in s_Coroutines.Where(c => c.m_Owner == (object)owner && match(c)).ToList()) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_Done = true;
            s_Coroutines.Remove(co);
        }

        private static void StepCoroutines(Func<object, bool> kind)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done || !kind(co.m_Wait)) continue;
                if (co.m_Owner.m_Destroyed) { Finish(co); continue; }
                switch (co.m_Wait)
                {
                    case WaitForSeconds _ when Time.timeAsDouble < co.m_WaitUntil: continue;
                    case Coroutine inner when !inner.m_Done: continue;
                    case AsyncOperation op when !op.isDone: continue;
                    case WaitForEndOfFrame _:
                    case WaitForFixedUpdate _:
                        break;
                    default:
                        if (Time.frameCount < co.m_ResumeFrame) continue;
                        break;
                }
                Step(co);
            }
        }

        private static void Step(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested && !(current is Coroutine)) { co.m_Stack.Push(nested); continue; }
                if (current is Coroutine c && c.m_Done) continue;
                if (current is AsyncOperation op && op.isDone) continue;
                co.m_Wait = current;
                co.m_ResumeFrame = Time.frameCount + 1;
                if (current is WaitForSeconds w) co.m_WaitUntil = Time.timeAsDouble + w.m_Seconds;
                return;
            }
        }
    }
}
