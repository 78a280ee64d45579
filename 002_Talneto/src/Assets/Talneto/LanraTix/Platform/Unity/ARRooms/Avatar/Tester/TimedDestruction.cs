/*
 * Destroys its GameObject once Timer seconds have passed, and keeps a static count of instances
 * that have started but not yet expired.
 */
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Tester
{
    public class TimedDestruction : MonoBehaviour
    {
        public static int LiveAvatars = 0;
        
        public float Timer;
        private float m_timer;

        private bool m_destroyCalled = false;
        
        private void Start()
        {
            m_timer = Timer;
            LiveAvatars++;
        }

        private void Update()
        {
            m_timer -= Time.deltaTime;

            // Destroy takes effect at the end of the frame; the flag and the disabled component
            // make sure the counter drops only once.
            if (m_timer < 0 && !m_destroyCalled)
            {
                Destroy(gameObject);
                m_destroyCalled = true;
                enabled = false;
                LiveAvatars--;
            }
        }
    }
}
