/*
 * Stores a single default float, InfoPointSize, as an editable asset.
 */
using UnityEngine;

namespace Talneto.LanraTix.Platform.Unity.Settings
{
    public class DefaultViewModelValueSettings : ScriptableObject
    {
        public float InfoPointSize;
    }
}
