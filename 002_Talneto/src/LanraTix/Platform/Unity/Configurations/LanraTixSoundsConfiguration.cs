/*
 * Holds a sound clip reference assigned in the Unity inspector.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Configurations
{
    public class LanraTixSoundsConfiguration : MonoBehaviour
    {   
        [Header("Sounds")]
        public AudioClip NewWellDesign;
    }
}
