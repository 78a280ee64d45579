/*
 * Stores a single LayerMask as an editable asset.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class CameraRenderSettings : ScriptableObject
    {
        public LayerMask Mask;
    }
}
