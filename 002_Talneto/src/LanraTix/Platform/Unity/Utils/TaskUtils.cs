/*
 * Waits asynchronously on Unity's frame time. WaitUntil polls a condition until it holds, times
 * out or is cancelled, and WaitTime builds a delay on top of it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Utils
{
    public static class TaskUtils
    {
        public static async Task WaitTime(float seconds, CancellationToken token = new CancellationToken(), bool useUnityTime = true) {
          
            if (seconds < 0) {
                
                return;
            }

            float time = Time.time + seconds;
            try {
                // Allows twice the wait as timeout; e.g. 1.5 s starting at Time.time 10 ends once
                // Time.time passes 11.5, giving up after 3 s. The bool result is not checked.
                await TaskUtils.WaitUntil(() =>  time < Time.time, 20, seconds * 2 , token);
            
            } catch (Exception exception) {
                Debug.Log(exception);
            }
        }

        public static async Task<bool> WaitUntil(Func<bool> Condition, int delay = 20, float timeOut = 30, CancellationToken token = new CancellationToken()) {
            float startTime = Time.time;
            while (!Condition.Invoke())
            {
                if(token.IsCancellationRequested)
                {
                    return false;
                }

                // A negative timeOut disables the timeout.
                if (timeOut >= 0 && startTime + timeOut < Time.time) {
                    DebugTools.LogError($"Timeout for WaitUntil reached in {timeOut}s");

                    return false;
                }

                await Task.Delay(delay);
            }
            return true;
        }
    }
}
