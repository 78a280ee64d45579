// Stand-in for UnityEngine.AsyncOperation (Unity engine): isDone/progress, and completed raised on the main thread's context.
using System;
using System.Threading;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        private readonly object m_Lock = new object();
        private Action<AsyncOperation> m_Completed;
        private bool m_Raised;

        public bool isDone { get; private set; }
        public float progress { get; internal set; }
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add { bool now; lock (m_Lock) { now = m_Raised; if (!now) m_Completed += value; } if (now) value?.Invoke(this); }
            remove { lock (m_Lock) m_Completed -= value; }
        }

        /// <summary>Marks the operation done now, and raises completed on the given context (inline if none).</summary>
        internal void MarkDone(SynchronizationContext context = null)
        {
            progress = 1f;
            isDone = true;
            if (context != null) context.Post(_ => Raise(), null); else Raise();
        }

        private void Raise()
        {
            Action<AsyncOperation> handlers;
            lock (m_Lock) { if (m_Raised) return; m_Raised = true; handlers = m_Completed; m_Completed = null; }
            handlers?.Invoke(this);
        }
    }
}
