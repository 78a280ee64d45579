/*
 * Each Update counts m_cd down. When it passes zero, one random prefab is spawned at a random
 * spawn point with a TimedDestruction of random lifetime, unless TimedDestruction.LiveAvatars
 * already equals the number of spawn points.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Talneto.LanraTix.Platform.Unity.ARRooms.Avatar.Tester
{
    /// <summary>
    /// Spawns random avatar prefabs at random spawn locations, each destroyed after a random amount of seconds alive
    /// </summary>
    public class AvatarHeadlessStabilityTester : MonoBehaviour
    {
        public List<GameObject> Prefabs = new List<GameObject>();
        public List<Transform> SpawnLocations = new List<Transform>();

        private float m_minLifeTime = 3f;
        private float m_maxLifeTime = 8f;
        private float m_cd;

        void Awake()
        {
            // The counter is static, so it is reset here before spawning starts.
            TimedDestruction.LiveAvatars = 0;
        }

        // Update is called once per frame
        public void Update()
        {
            m_cd -= Time.deltaTime;
            
            if (m_cd < 0)
            { 
                if (TimedDestruction.LiveAvatars < SpawnLocations.Count)
                {
                    int idx = Random.Range(0, Prefabs.Count);
                    GameObject avatar = Instantiate(Prefabs[idx]);

                    idx = Random.Range(0, SpawnLocations.Count);
                    avatar.transform.position = SpawnLocations[idx].transform.position;

                    TimedDestruction td = avatar.AddComponent<TimedDestruction>();
                    td.Timer = Random.Range(m_minLifeTime, m_maxLifeTime);
                }               

                // The next check comes after 0.2 to about 0.53 seconds (3/15 to 8/15), whether or
                // not a spawn happened.
                m_cd = Random.Range(m_minLifeTime / 15, m_maxLifeTime / 15);
            }
        }
    }
}
