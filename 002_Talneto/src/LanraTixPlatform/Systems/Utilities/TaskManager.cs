using System;
using System.Threading.Tasks;
using Antlr4.Runtime.Sharpen;

namespace Talneto.LanraTixPlatform.Systems.Utilities
{
    /// <summary>
    /// Shares one task per key, so concurrent callers for the same key await the same work.
    /// </summary>
    public class TaskManager<T, K>
    {
        private readonly Func<T, Task<K>> m_func;
        private readonly ConcurrentDictionary<T, Task<K>> m_tasks = new ConcurrentDictionary<T, Task<K>>();
        
        public TaskManager(Func<T, Task<K>> func)
        {
            m_func = func;
        }
        
        public async Task<K> GetResult(T key)
        {
            // Completed and faulted tasks both stay cached until Clear, so a failure is re-thrown
            // for that key.
            if (m_tasks.TryGetValue(key, out Task<K> prev))
                return await prev;
            
            Task<Task<K>> pending = new Task<Task<K>>(() => m_func.Invoke(key));
            Task<K> newValue = pending.Unwrap();
            // If another caller added the key first, that task is kept and awaited, and this
            // caller's work is never started, so m_func runs once for a key.
            Task<K> shared = m_tasks.GetOrAdd(key, newValue);
            if (shared == newValue)
                pending.RunSynchronously();
            
            return await shared;
        }

        public void Clear()
        {
            foreach (Task<K> task in m_tasks.Values)
            {
                // Task.Dispose throws if a task has not finished yet.
                if (task.IsCompleted)
                    task.Dispose();
            }
            
            m_tasks.Clear();
        }
    }
}
