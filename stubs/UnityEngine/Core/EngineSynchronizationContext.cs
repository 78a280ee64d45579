// Stand-in for Unity's UnitySynchronizationContext (Unity engine): continuations posted from any thread run on the
// loop thread during the next frame, as Unity runs them in its player loop.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class EngineSynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state, ManualResetEventSlim done)> m_Queue = new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();
        private int m_ThreadId = -1;

        internal void Install()
        {
            m_ThreadId = Environment.CurrentManagedThreadId;
            if (Current != this) SetSynchronizationContext(this);
        }

        internal bool OffLoopThread => m_ThreadId != -1 && Environment.CurrentManagedThreadId != m_ThreadId;

        public override SynchronizationContext CreateCopy() => this;
        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Environment.CurrentManagedThreadId == m_ThreadId) { d(state); return; }
            using var done = new ManualResetEventSlim();
            m_Queue.Enqueue((d, state, done));
            done.Wait();
        }

        internal void Pump()
        {
            var count = m_Queue.Count;
            while (count-- > 0 && m_Queue.TryDequeue(out var item))
            {
                try { item.callback(item.state); }
                catch (Exception e) { Debug.LogException(e); }
                finally { item.done?.Set(); }
            }
        }
    }
}
