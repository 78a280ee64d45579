/*
 * Appends Unity's memory figures in raw bytes, stamped with the local short time, to
 * ProfilerTest.txt under the persistent data path every two seconds.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Profiling;


namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Tester
{
    public class TesterProfiler : MonoBehaviour
    {
        private const float Interval = 2;

        private float m_cd = 2f;
        private string m_logFile;

        private void Awake()
        {
            Profiler.enabled = true;

            m_logFile = Application.persistentDataPath + "/ProfilerTest.txt";
            Debug.Log(m_logFile);

            // Creates or empties the log file on each run. Dispose closes the handle at once so
            // later appends can open the file.
            File.Create(m_logFile).Dispose();
        }

        private void Update()
        {
            m_cd -= Time.deltaTime;

            if (m_cd <= 0)
            {
                m_cd = Interval;
                // The countdown is reset to the full interval rather than carrying the overshoot,
                // so entries drift slightly later than every two seconds.
                Log();
            }
        }

        private void Log()
        {
            var graphicsMem = Profiler.GetAllocatedMemoryForGraphicsDriver();
            var allocMem = Profiler.GetTotalAllocatedMemoryLong();
            var resMem = Profiler.GetTotalReservedMemoryLong();
            var unusedMem = Profiler.GetTotalUnusedReservedMemoryLong();
            
            var t = $"[{DateTime.Now.ToShortTimeString()}]" + 
                    $"Graph:{graphicsMem} Alloc:{allocMem}, Res:{resMem}, Unused:{unusedMem}" +
                    $"{System.Environment.NewLine}";
            // Each append opens, writes and closes the file, so lines already written stay on disk
            // if the app stops.
            File.AppendAllText(m_logFile, t);
        }
    }
}
