using System;
using System.Collections;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.Utils
{
    public static class MonoBehaviourUtils
    {
        /// <summary>Runs the action after the given seconds, on a coroutine of host.</summary>
        public static Coroutine InvokeAfterTime(MonoBehaviour host, float seconds, Action action)
            => host.StartCoroutine(InvokeAfter(seconds, action));

        private static IEnumerator InvokeAfter(float seconds, Action action)
        {
            yield return new WaitForSeconds(seconds);
            action?.Invoke();
        }
    }
}
