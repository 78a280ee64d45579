/*
 * Stores display tuning values as an editable asset: a core loading texture and its tiling,
 * normals strength pairs for surfaces, faults and logs, and a maximum information point label
 * length.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class DisplaySettings : ScriptableObject
    {
        public Texture2D CoreLoadingTexture;

        [Header("X -> Base(lowest) light value, Y -> Normals strength multiplier")]
        public Vector2 DefaultSurfaceNormalsStrength = new(0.5f, 1);
        public Vector2 FaultNormalsStrength = new(1, 2);
        public Vector2 LogNormalsStrength = new(1, 1);
        public Vector2 CoreLoadingTilingSize = new(1, 1);
        public int InfoPointLabelMaxLength = 30;
    }
}
