// Stand-in for Best HTTP's Future<T>: the pending result of a hub call; its callbacks run on its hub's context.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Best.SignalR
{
    public sealed class Future<T>
    {
        private readonly Task<T> m_task;
        private readonly SynchronizationContext m_context;

        internal Future(Task<T> task, SynchronizationContext context)
        {
            m_task = task;
            m_context = context;
        }

        public Exception Error => m_task.IsCanceled ? new TaskCanceledException() : m_task.Exception?.GetBaseException();

        public Future<T> OnError(Action<Exception> callback) => Then(() => { if (!m_task.IsCompletedSuccessfully) callback(Error); });
        public Future<T> OnComplete(Action<Future<T>> callback) => Then(() => callback(this));

        private Future<T> Then(Action action)
        {
            m_task.ContinueWith(_ =>
            {
                if (m_context != null) m_context.Post(__ => action(), null);
                else action();
            }, TaskScheduler.Default);
            return this;
        }
    }
}
