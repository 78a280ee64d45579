/*
 * Exposes default, landscape and portrait sprites assigned in the Unity inspector; the Header and
 * Tooltip attributes only affect how the fields appear there.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Talneto.LanraTix.Platform.Unity.Configurations
{
    public class LanraTixImagesConfiguration : MonoBehaviour
    {
        [Header("Sprite Images")]
        public Sprite DefaultImagePrefab;
        [Tooltip("Image Landscape")]
        public Sprite ImageLandscape;
        [Tooltip("Image Portrait")]
        public Sprite ImagePortrait;
    }
}
