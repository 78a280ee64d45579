// Stand-in for UnityEngine.Microphone (Unity engine): lists the microphones plugged in (Plug, as a device connected
// would; none unless a test plugs one); nothing is captured.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Microphone
    {
        internal static readonly List<string> s_Devices = new List<string>();

        public static string[] devices => s_Devices.ToArray();

        /// <summary>For tests: a microphone is connected.</summary>
        public static void Plug(string deviceName) => s_Devices.Add(deviceName);

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) => null;
        public static void End(string deviceName) { }
        public static bool IsRecording(string deviceName) => false;
        public static int GetPosition(string deviceName) => 0;
    }
}
