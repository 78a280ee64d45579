/*
 * Holds avatar prefabs set in the Unity inspector and looks a profile up by object name, falling
 * back to a random profile when none matches.
 */
using System;
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Configurations
{
    public class LanraTixAvatarConfiguration : MonoBehaviour
    {
        [Header("Avatar Items")]
        public GameObject LaserBeam;

        [Header("Avatar Profiles")]
        public GameObject[] Profiles;
        
        public GameObject GetProfile(string name)
        {
            foreach (GameObject item in Profiles)
            {
                if (item.name == name)
                {
                    return item;
                }
            }
            return GetRandomAvatarPrefab();
        }

        private GameObject GetRandomAvatarPrefab()
        {
            var rand = new System.Random();
            // NextDouble is in [0, 1), so with 3 profiles a draw of 0.7 gives 2.1, truncated to
            // index 2, and the index never reaches Length.
            var index = (int)(rand.NextDouble()* Profiles.Length);
            return Profiles[index];
        }
    }
}
