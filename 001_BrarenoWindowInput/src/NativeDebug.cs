namespace Brareno.WindowInput
{
    using UnityEngine;

    /// <summary>
    /// Log sink for the library's background worker; forwards to the engine's log.
    /// </summary>
    internal static class NativeDebug
    {
        public static void Log(string message) => Debug.Log(message);

        public static void LogWarning(string message) => Debug.LogWarning(message);
    }
}
