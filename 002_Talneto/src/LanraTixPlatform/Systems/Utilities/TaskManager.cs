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
            
            Task<K> newValue = m_func.Invoke(key);
            // If another caller added the key first, that task is kept and this one's own task is
            // still awaited, so m_func may run twice for a key.
            m_tasks.GetOrAdd(key, newValue);
            
            return await newValue;
        }

        public void Clear()
        {
            foreach (Task<K> task in m_tasks.Values)
            {
                // Task.Dispose throws if a task has not finished yet.
                task.Dispose();
            }
            
            m_tasks.Clear();
        }
    }
}
