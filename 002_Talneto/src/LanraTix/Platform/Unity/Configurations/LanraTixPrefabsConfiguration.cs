/*
 * Holds button, toggle and graphics item prefab references assigned in the Unity inspector; the
 * Header attributes only group them in that view.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Configurations
{
    public class LanraTixPrefabsConfiguration : MonoBehaviour
    {   
        [Header("User Interface Buttons")]
        public GameObject ButtonWithImagePrefab;
        public GameObject ItemToggle;
        public GameObject ItemToggleWithEditAndDelete;
        [Header("Graphics Items")]
        public GameObject Pin;
        public GameObject SketchImage;
        public GameObject DistanceIndicator;
    }
}
