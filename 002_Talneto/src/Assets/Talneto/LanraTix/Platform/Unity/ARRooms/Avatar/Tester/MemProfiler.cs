/*
 * Shows Unity's memory figures in a TextMeshPro label, refreshed every two seconds: graphics
 * driver, total allocated, total reserved and reserved-but-unused memory, each in whole megabytes.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Profiling;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Tester
{
    public class MemProfiler : MonoBehaviour
    {
        public TextMeshPro Text;

        private const float Interval = 2;

        /// <summary>
        /// Starting at the interval means the first readout appears two seconds after start rather
        /// than on the first frame.
        /// </summary>
        private float m_cd = 2f;

        private void Awake()
        {
            Profiler.enabled = true;
        }

        private void Update()
        {
            m_cd -= Time.deltaTime;

            if (m_cd <= 0)
            {
                m_cd = Interval;
                Log();
            }
        }

        private void Log()
        {
            // Integer division by 1,000,000 truncates to decimal megabytes, so 2,999,999 bytes
            // shows as 2.
            var graphicsMem = Profiler.GetAllocatedMemoryForGraphicsDriver() / 1000000;
            var allocMem = Profiler.GetTotalAllocatedMemoryLong() / 1000000;
            var resMem = Profiler.GetTotalReservedMemoryLong() / 1000000;
            var unusedMem = Profiler.GetTotalUnusedReservedMemoryLong() / 1000000;

            var t = $"Graph:{graphicsMem}{System.Environment.NewLine}" +
                    $" Alloc:{allocMem}{System.Environment.NewLine}" +
                    $" Res:{resMem}{System.Environment.NewLine}" +
                    $" Unused:{unusedMem}{System.Environment.NewLine}";
            Text.text = t;
        }
    }
}
