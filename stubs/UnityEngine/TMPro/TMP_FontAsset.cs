// Stand-in for TMPro.TMP_FontAsset (TextMeshPro): a font asset reference.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public Material material;
    }
}
